using System.Collections.Generic;
using Domain.Compras;

namespace Domain.interfaces
{
    public interface IIntegracaoDeNotaFiscalDeFornecedorRepository
    {
        /// <summary>
        /// Returns null when no integration has this id.
        /// </summary>
        IntegracaoDeNotaFiscalDeFornecedorBO ConsultaIntegracao(int idIntegracao);

        /// <summary>
        /// The integrations of invoices into the payable.
        /// </summary>
        List<IntegracaoDeNotaFiscalDeFornecedorBO> ListaIntegracoesDaContaAPagar(int idContaAPagar);

        /// <summary>
        /// Queues the deletion; an unknown id throws.
        /// </summary>
        void ExcluiIntegracao(int idIntegracao);
    }
}
