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
    }
}
