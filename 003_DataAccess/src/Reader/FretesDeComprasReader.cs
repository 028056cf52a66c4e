/*
 * Lists purchase freights from the transport documents, joined to the carrier's name. Both
 * overloads filter the shared QueryFretes, either by settlement state or by ids.
 */
using System.Collections.Generic;
using System.Linq;
using DataAccess.Entity;
using DataTransfer.DTO;

namespace DataAccess.Reader
{
    public class FretesDeComprasReader : BasicReader
    {
        /// <summary>
        /// The inner join drops documents whose carrier row is absent. Rows come ordered by
        /// emission date, then id.
        /// </summary>
        private IQueryable<FreteDeCompraDTO> QueryFretes =>
            from conhecimento in Db.GetTable<ConhecimentoDeTransporteEntity>().Cast<ConhecimentoDeTransporteEntity>()
            join transportador in Db.GetTable<ClienteFornecedorEntity>().Cast<ClienteFornecedorEntity>() on conhecimento.IdTransportador equals transportador.Id
            orderby conhecimento.DataDeEmissao, conhecimento.Id
            select new FreteDeCompraDTO
            {
                Id = conhecimento.Id,
                IdEmpresa = conhecimento.IdEmpresa,
                IdTransportador = conhecimento.IdTransportador,
                NomeDoTransportador = transportador.Nome,
                Numero = conhecimento.Numero,
                DataDeEmissao = conhecimento.DataDeEmissao,
                Valor = conhecimento.Valor,
                Origem = conhecimento.Origem,
                IdOrigem = conhecimento.IdOrigem,
                IdItemDeOrdemDeCompra = conhecimento.IdItemDeOrdemDeCompra,
                DataDeLiquidacao = conhecimento.DataDeLiquidacao
            };

        /// <summary>
        /// The freights still to settle, the settled ones, or both.
        /// </summary>
        public List<FreteDeCompraDTO> ListaFretes(bool incluirFretesALiquidar, bool incluirFretesLiquidados)
        {
            // Both flags false gives an empty list and both true gives every freight. Settlement
            // is judged only by whether DataDeLiquidacao is null.
            return QueryFretes.Where(f => (incluirFretesALiquidar && f.DataDeLiquidacao == null) || (incluirFretesLiquidados && f.DataDeLiquidacao != null)).ToList();
        }

        public List<FreteDeCompraDTO> ListaFretes(List<int> idsFretes)
        {
            // An empty id list returns no freights.
            return QueryFretes.Where(f => idsFretes.Contains(f.Id)).ToList();
        }
    }
}
