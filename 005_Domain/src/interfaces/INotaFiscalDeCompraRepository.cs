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

    public static class NotaFiscalDeCompraRepositoryExtensions
    {
        /// <summary>
        /// The supplier's note with this access key (a return of it names the key); null when the
        /// key is unknown or belongs to another supplier's note. An extension, so a call
        /// ConsultaNota(id, null) keeps meaning the note by id.
        /// </summary>
        public static NotaFiscalDeCompraBO ConsultaNota(this INotaFiscalDeCompraRepository notas, int idFornecedor, string chaveDeAcesso)
        {
            if (string.IsNullOrWhiteSpace(chaveDeAcesso))
                return null;
            var nota = notas.ConsultaNota(chaveDeAcesso, idFornecedor, 0, null);
            return nota != null && nota.IdFornecedor == idFornecedor && nota.ChaveDeAcesso == chaveDeAcesso ? nota : null;
        }
    }
}
