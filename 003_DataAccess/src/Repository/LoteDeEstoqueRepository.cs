/*
 * Reads one stock lot by id into a business object, or null when no lot has that id.
 */
using System.Linq;
using DataAccess.Entity;
using Domain.Estoques;
using Domain.interfaces;

namespace DataAccess.Repository
{
    /// <summary>
    /// Lots of stock items (read only).
    /// </summary>
    public class LoteDeEstoqueRepository : RepositoryBase, ILoteDeEstoqueRepository
    {
        public LoteDeEstoqueBO ConsultaLote(int idLote)
        {
            // The filter comes before the projection, so only the matching row is read and mapped.
            return Db.GetTable<LoteDeEstoqueEntity>().Where(l => l.Id == idLote).Select(lote => new LoteDeEstoqueBO
            {
                DataDeValidade = lote.DataDeValidade,
                Id = lote.Id,
                IdItemDeEstoque = lote.IdItemDeEstoque,
                Numero = lote.Numero,
                TimeStamp = lote.TimeStamp
            }).FirstOrDefault();
        }
    }
}
