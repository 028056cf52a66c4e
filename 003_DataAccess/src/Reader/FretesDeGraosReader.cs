/*
 * Both ListaFretes overloads narrow QueryFretes and pass it to Totaliza. Totaliza runs the query
 * sorted by date and slip id, then sums the freight values in memory. The total is therefore
 * always computed from exactly the returned list.
 */
using System.Collections.Generic;
using System.Linq;
using DataTransfer.DTO;

namespace DataAccess.Reader
{
    /// <summary>
    /// The freight of the grain delivery slips that carry a net freight value.
    /// </summary>
    public class FretesDeGraosReader : BasicReader
    {
        private IQueryable<FretesDeGraosDTO.FreteDTO> QueryFretes
        {
            get
            {
                // The inner join on the stock item drops slips whose item is absent. The carrier
                // join is a left join, comparing against a nullable cast because IdTransportador
                // may be null. The where clause keeps only slips with a positive net freight, so
                // zero values never appear.
                return from romaneio in Db.GetTable<Entity.RomaneioEntity>()
                       join item in Db.GetTable<Entity.ItemDeEstoqueEntity>() on romaneio.IdItemDeEstoque equals item.Id
                       join transportador in Db.GetTable<Entity.ClienteFornecedorEntity>() on romaneio.IdTransportador equals (int?)transportador.Id into transportadores
                       from transportador in transportadores.DefaultIfEmpty()
                       where romaneio.ValorLiquidoFrete > 0
                       select new FretesDeGraosDTO.FreteDTO
                       {
                           IdRomaneio = romaneio.Id,
                           Identificador = romaneio.Identificador,
                           Data = romaneio.Data,
                           IdAnoAgricola = romaneio.IdAnoAgricola,
                           Safra = romaneio.Safra,
                           IdItemDeEstoque = romaneio.IdItemDeEstoque,
                           NomeDoItemDeEstoque = item.Nome,
                           IdTransportador = romaneio.IdTransportador,
                           NomeDoTransportador = transportador == null ? null : transportador.Nome,
                           PesoLiquidoDestino = romaneio.PesoLiquidoDestino,
                           ValorLiquidoFrete = romaneio.ValorLiquidoFrete,
                           IdAutorizacaoDePagamentoDoFrete = romaneio.IdAutorizacaoDePagamentoDoFrete,
                           PagamentoAutorizado = romaneio.IdAutorizacaoDePagamentoDoFrete != null
                       };
            }
        }

        /// <summary>
        /// The freight of the year's slips of one harvest, by date.
        /// </summary>
        public FretesDeGraosDTO ListaFretes(int idAnoAgricola, string safra)
        {
            return Totaliza(QueryFretes.Where(f => f.IdAnoAgricola == idAnoAgricola && f.Safra == safra));
        }

        /// <summary>
        /// The freight of the given slips; slips without freight are left out.
        /// </summary>
        public FretesDeGraosDTO ListaFretes(List<int> idsRomaneios)
        {
            // A null list is treated as empty, which returns no freights and a total of 0.
            var ids = idsRomaneios ?? new List<int>();
            return Totaliza(QueryFretes.Where(f => ids.Contains(f.IdRomaneio)));
        }

        private FretesDeGraosDTO Totaliza(IQueryable<FretesDeGraosDTO.FreteDTO> query)
        {
            var fretes = query.OrderBy(f => f.Data).ThenBy(f => f.IdRomaneio).ToList();
            // Sum over an empty list is 0. For two slips with freight 150.00 and 250.50,
            // ValorTotal is 400.50.
            return new FretesDeGraosDTO { Fretes = fretes, ValorTotal = fretes.Sum(f => f.ValorLiquidoFrete) };
        }
    }
}
