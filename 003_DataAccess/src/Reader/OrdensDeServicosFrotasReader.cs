/*
 * Lists fleet service orders, then fills in their items and time entries. Three queries run:
 * orders, their items, and the items' time entries. The results are attached in memory through
 * lookups, which keep each query's ordering. ListaIdsDasOrdens finds order ids by trimmed number.
 */
using System.Collections.Generic;
using System.Linq;
using DataAccess.Entity;
using DataTransfer.DTO;
using DataTransfer.DTO.IntegracaoFrotas;

namespace DataAccess.Reader
{
    /// <summary>
    /// Fleet service orders with their items and the items' time entries.
    /// </summary>
    public class OrdensDeServicosFrotasReader : BasicReader
    {
        /// <summary>
        /// Origem of the files (Arquivo) linked to a fleet service order.
        /// </summary>
        public const string OrigemDosArquivos = "OrdemDeServicoFrotas";

        /// <summary>
        /// The orders of the filter's companies opened in its period (by day), by opening date and
        /// number.
        /// </summary>
        public List<OrdemDeServicoDTO> ListaOrdens(FiltroDeOrdensDeServicosFrotasDTO filtro)
        {
            // A null company list becomes empty, so no order matches.
            var idsEmpresas = filtro.IdsEmpresas ?? new List<int>();
            // A null date leaves that side of the period open.
            var inicio = filtro.DataInicial?.Date;
            // The end bound is exclusive: a DataFinal of 31 May gives "before 1 June", so the
            // whole of 31 May is included.
            var fimExclusivo = filtro.DataFinal?.Date.AddDays(1);
            var ordens = (from ordem in Db.GetTable<OrdemDeServicoFrotasEntity>()
                          where idsEmpresas.Contains(ordem.IdEmpresa)
                             && (inicio == null || ordem.DataDeAbertura >= inicio)
                             && (fimExclusivo == null || ordem.DataDeAbertura < fimExclusivo)
                          orderby ordem.DataDeAbertura, ordem.Numero
                          select new OrdemDeServicoDTO
                          {
                              Id = ordem.Id,
                              IdEmpresa = ordem.IdEmpresa,
                              Numero = ordem.Numero,
                              DataDeAbertura = ordem.DataDeAbertura,
                              DataDeEncerramento = ordem.DataDeEncerramento,
                              Descricao = ordem.Descricao,
                              Situacao = ordem.Situacao
                          }).ToList();
            // With no orders, the two child queries are skipped.
            if (!ordens.Any())
                return ordens;

            var idsOrdens = ordens.Select(o => o.Id).ToList();
            // Ordering by item id keeps the items within each order in that order after grouping.
            var itens = (from item in Db.GetTable<ItemDeOrdemDeServicoFrotasEntity>()
                         where idsOrdens.Contains(item.IdOrdemDeServico)
                         orderby item.Id
                         select new { item.IdOrdemDeServico, Item = new OrdemDeServicoDTO.Item { Id = item.Id, Tarefa = item.Tarefa, Proximidade = item.Proximidade } }).ToList();
            var idsItens = itens.Select(i => i.Item.Id).ToList();
            // Time entries are ordered by start, then id; ToLookup keeps that order for each item.
            var apontamentos = (from apontamento in Db.GetTable<ApontamentoDeTempoDeOrdemDeServicoFrotasEntity>()
                                where idsItens.Contains(apontamento.IdItemDeOrdemDeServico)
                                orderby apontamento.DataEHoraInicio, apontamento.Id
                                select new { apontamento.IdItemDeOrdemDeServico, Apontamento = new OrdemDeServicoDTO.ApontamentoDeTempo
                                {
                                    Id = apontamento.Id,
                                    DataEHoraInicio = apontamento.DataEHoraInicio,
                                    DataEHoraTermino = apontamento.DataEHoraTermino
                                } }).ToList().ToLookup(a => a.IdItemDeOrdemDeServico, a => a.Apontamento);
            // The lookup indexer gives an empty sequence for an item without time entries, so no
            // key check is needed.
            foreach (var item in itens)
                item.Item.ApontamentosDeTempo.AddRange(apontamentos[item.Item.Id]);
            // Orders without items get nothing added to Itens, for the same reason.
            var itensPorOrdem = itens.ToLookup(i => i.IdOrdemDeServico, i => i.Item);
            foreach (var ordem in ordens)
                ordem.Itens.AddRange(itensPorOrdem[ordem.Id]);
            return ordens;
        }

        /// <summary>
        /// The ids of the orders of the companies with this number (spaces around it ignored).
        /// </summary>
        public List<int> ListaIdsDasOrdens(List<int> idsEmpresas, string numero)
        {
            // A null number is treated as empty. Stored numbers are also trimmed, so " 123 " finds
            // "123".
            var procurado = (numero ?? string.Empty).Trim();
            return Db.GetTable<OrdemDeServicoFrotasEntity>()
                     .Where(o => idsEmpresas.Contains(o.IdEmpresa) && o.Numero.Trim() == procurado)
                     .Select(o => o.Id)
                     .ToList();
        }
    }
}
