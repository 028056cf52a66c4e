/*
 * Repository contract with one operation: including a VersaoDePermissaoPorFuncionalidadeBO.
 */
using Domain.Administracao;

namespace Domain.interfaces
{
    public interface IVersaoDePermissaoPorFuncionalidadeRepository
    {
        void IncluiVersao(VersaoDePermissaoPorFuncionalidadeBO versao);
    }
}
