/*
 * Projects the rows of referenced notes into DTOs, which callers narrow to one note.
 */
using System.Linq;
using DataAccess.Entity;
using DataTransfer.DTO;

namespace DataAccess.Reader
{
    public partial class NotaFiscalDeCompraReader
    {
        /// <summary>
        /// Composable query of the notes each note refers to. Callers filter it by IdNota.
        /// </summary>
        public IQueryable<NotaFiscalDeCompraDTO.NotaReferenciadaDTO> QueryNotasReferenciadas
        {
            get
            {
                // Cast is to the table's own element type and changes no row. Both referenced ids
                // are copied as stored; the projection does not choose between a supplier
                // reference and an outgoing one.
                return Db.GetTable<NotaReferenciadaDeNotaFiscalDeFornecedorEntity>().Cast<NotaReferenciadaDeNotaFiscalDeFornecedorEntity>()
                         .Select(r => new NotaFiscalDeCompraDTO.NotaReferenciadaDTO
                         {
                             Id = r.Id,
                             IdNota = r.IdNota,
                             IdNotaDeFornecedorReferenciada = r.IdNotaDeFornecedorReferenciada,
                             IdNotaDeSaidaReferenciada = r.IdNotaDeSaidaReferenciada
                         });
            }
        }
    }
}
