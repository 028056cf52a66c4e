using System.Collections.Generic;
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

        void Salva(IEnumerable<ContaAPagarBO> contas);

        /// <summary>
        /// Queues the deletion of the payables an origin generated (Origem, IdOrigem) and of their
        /// foreign-currency records.
        /// </summary>
        void ExcluiContasAPagar(string origem, int idOrigem);

        void ExcluiContaAPagar(int idConta);
    }
}
