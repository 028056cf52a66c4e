/*
 * Adds the lookup of authentication tokens to the unit of work.
 */
namespace Domain.interfaces
{
    public partial interface IRepositorio
    {
        ITokenDeAutenticacaoRepository TokensDeAutenticacao { get; }
    }
}
