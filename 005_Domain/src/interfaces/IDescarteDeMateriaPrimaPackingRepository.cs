/*
 * Exposes raw-material discards as an IQueryable for composed queries, and reads or saves one by
 * id.
 */
using System.Linq;
using Domain.Packing;

namespace Domain.interfaces
{
    public interface IDescarteDeMateriaPrimaPackingRepository
    {
        IQueryable<DescarteDeMateriaPrimaPackingBO> QueryDescartes { get; }

        DescarteDeMateriaPrimaPackingBO ConsultaDescarte(int idDescarte);

        void SalvaDescarte(DescarteDeMateriaPrimaPackingBO descarte);
    }
}
