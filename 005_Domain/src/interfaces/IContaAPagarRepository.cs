using Domain.Financeiro;

namespace Domain.interfaces
{
    public interface IContaAPagarRepository
    {
        /// <summary>
        /// The payable with its payments, or null.
        /// </summary>
        ContaAPagarBO Consulta(int idConta);

        /// <summary>
        /// Writes the payable and its new payments (Id 0).
        /// </summary>
        void Salva(ContaAPagarBO conta);

        void ExcluiContaAPagar(int idConta);
    }
}
