/*
 * Gives this partial reader class a query that pairs each lot from the lots view with the name of
 * its location. It also carries the entry and exit dates that bound the lot's period.
 */
using System.Linq;
using DataAccess.DBView;
using DataAccess.Entity;
using DataTransfer.DTO;

namespace DataAccess.Reader
{
    public partial class LocaisELotesParaRateioPecuarioReader
    {
        /// <summary>
        /// Every lot with a period, joined to its livestock location.
        /// </summary>
        private IQueryable<LocaisELotesParaRateioPecuarioDTO.Item> QueryLocaisELotes
        {
            get
            {
                // Inner join: a lot whose IdLocal matches no location row is left out.
                return from lote in Db.GetTable<LoteDeAnimaisDBView>()
                       join local in Db.GetTable<LocalDePecuariaEntity>() on lote.IdLocal equals local.Id
                       select new LocaisELotesParaRateioPecuarioDTO.Item
                       {
                           IdLocal = lote.IdLocal,
                           NomeDoLocal = local.Nome,
                           IdLote = lote.IdLote,
                           NumeroDoLote = lote.Numero,
                           DataDaEntrada = lote.DataDaEntrada,
                           DataDaSaida = lote.DataDaSaida
                       };
            }
        }
    }
}
