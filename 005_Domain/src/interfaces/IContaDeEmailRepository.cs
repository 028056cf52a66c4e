using Domain.Administracao;

namespace Domain.interfaces
{
    public interface IContaDeEmailRepository
    {
        /// <summary>
        /// Returns null when no account has this id.
        /// </summary>
        ContaDeEmailBO ConsultaConta(int idConta);

        void SalvaConta(ContaDeEmailBO conta);

        /// <summary>
        /// Throws when no account has this id.
        /// </summary>
        void ExcluiConta(int idConta);
    }
}
