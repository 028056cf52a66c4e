using Domain.ContabilidadeGerencial;

namespace Domain.interfaces
{
    public interface IContaContabilRepository
    {
        ContaContabilBO ConsultaConta(int idConta);

        /// <summary>
        /// The account whose reduced code the named system parameter holds, or null when the
        /// parameter is not set or names no account.
        /// </summary>
        ContaContabilBO ConsultaContaParametrizada(string nomeDoParametro);
    }
}
