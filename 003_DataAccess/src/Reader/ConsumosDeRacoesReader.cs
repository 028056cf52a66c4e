/*
 * Reads feed consumptions through one shared query that joins each consumption to its lot, the
 * lot's location, the stock item and the storage location. The single lookup and the filtered
 * listing both build on that query. All four joins are inner, so a consumption whose related row
 * is missing is never returned by either.
 */
using System.Collections.Generic;
using System.Linq;
using DataAccess.Entity;
using DataTransfer.DTO;

namespace DataAccess.Reader
{
    /// <summary>
    /// Feed consumptions of the lots of animals, with the names of lot, location, feed and storage
    /// location.
    /// </summary>
    public class ConsumosDeRacoesReader : BasicReader
    {
        private IQueryable<ConsumoDeRacoesDTO> QueryConsumos =>
            from consumo in Db.GetTable<ConsumoDeRacoesEntity>()
            join lote in Db.GetTable<LoteDeAnimaisEntity>() on consumo.IdLote equals lote.Id
            join local in Db.GetTable<LocalDePecuariaEntity>() on lote.IdLocal equals local.Id
            join item in Db.GetTable<ItemDeEstoqueEntity>() on consumo.IdItemDeEstoque equals item.Id
            join armazem in Db.GetTable<LocalDeArmazenagemEntity>() on consumo.IdLocalDeArmazenagem equals armazem.Id
            select new ConsumoDeRacoesDTO
            {
                Id = consumo.Id,
                TimeStamp = consumo.TimeStamp,
                Data = consumo.Data,
                IdEmpresa = consumo.IdEmpresa,
                IdLote = consumo.IdLote,
                NumeroDoLote = lote.Numero,
                IdLocal = lote.IdLocal,
                NomeDoLocal = local.Nome,
                IdItemDeEstoque = consumo.IdItemDeEstoque,
                NomeDoItemDeEstoque = item.Nome,
                IdLocalDeArmazenagem = consumo.IdLocalDeArmazenagem,
                NomeDoLocalDeArmazenagem = armazem.Nome,
                Quantidade = consumo.Quantidade,
                Valor = consumo.Valor
            };

        /// <summary>
        /// Null for an unknown id.
        /// </summary>
        public ConsumoDeRacoesDTO ConsultaConsumo(int idConsumo)
        {
            // Filters on the joined query, so a consumption with a broken link also gives null.
            return QueryConsumos.FirstOrDefault(c => c.Id == idConsumo);
        }

        /// <summary>
        /// The consumptions of the filter's location and lot (0: every lot) between its dates (by
        /// day), by date.
        /// </summary>
        public List<ConsumoDeRacoesDTO> ListaConsumos(FiltroDeConsumosDeRacoesDTO filtro)
        {
            // The filter must not be null. Dates are cut to days, and the end bound is the day
            // after the final date, exclusive.
            var inicio = filtro.DataInicial.Date;
            var fimExclusivo = filtro.DataFinal.Date.AddDays(1);
            // The location always filters; lot 0 means any lot of that location.
            return QueryConsumos.Where(c => c.IdLocal == filtro.IdLocal && (filtro.IdLote == 0 || c.IdLote == filtro.IdLote)
                                         && c.Data >= inicio && c.Data < fimExclusivo)
                                .OrderBy(c => c.Data).ThenBy(c => c.Id)
                                .ToList();
        }
    }
}
