using System.Collections.Generic;
using Domain.Compras;

namespace Domain.interfaces
{
    public interface INotaFiscalDeCompraRepository
    {
        /// <summary>
        /// The supplier's invoice with its items (and their IBS/CBS), withheld taxes and
        /// referenced notes, attached to the given repository; null for an unknown id.
        /// </summary>
        NotaFiscalDeCompraBO ConsultaNota(int idNota, IRepositorio repositorio);

        /// <summary>
        /// The supplier's note with this access key (a return of it names the key), loaded as above; null when there is none.
        /// </summary>
        NotaFiscalDeCompraBO ConsultaNota(int idFornecedor, string chaveDeAcesso);

        /// <summary>
        /// Queues the invoice and its items, withheld taxes and referenced notes: stored children
        /// matched by Id are updated, the others inserted and those left over deleted.
        /// </summary>
        void SalvaNota(NotaFiscalDeCompraBO nota);

        /// <summary>
        /// The supplier's invoice of that access key, or else of that number and series; null
        /// when there is none.
        /// </summary>
        NotaFiscalDeCompraBO ConsultaNota(string chaveDeAcesso, int idFornecedor, int numeroDaNota, string serieDaNota);

        /// <summary>
        /// The invoices of these ids that exist, by id.
        /// </summary>
        List<NotaFiscalDeCompraBO> ListaNotas(IEnumerable<int> idsNotas);

        /// <summary>
        /// The invoices integrated with these fleet service orders (integration "ORDEM DE SERVIÇO FROTAS").
        /// </summary>
        List<NotaFiscalDeCompraBO> ListaNotasRelacionadasAOrdensDeServicosFrotas(IEnumerable<int> idsOrdens);
    }
}
