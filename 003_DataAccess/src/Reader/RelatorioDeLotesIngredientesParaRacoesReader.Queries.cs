/*
 * Builds the feed-mill lot report. It reads the mill's storage location id from the system
 * parameters, groups that location's movements by lot, and keeps only lots with at least one
 * entry, attaching each lot's stock item and totals. Movements of the same lot at other locations
 * are not counted.
 */
using System;
using System.Linq;
using DataAccess.Entity;
using DataTransfer.DTO;
using Domain.entity;

namespace DataAccess.Reader
{
    public partial class RelatorioDeLotesIngredientesParaRacoesReader
    {
        /// <summary>
        /// The lots that had an entry at the feed mill's storage location (system parameter
        /// RACOES_ID_LOCAL_DE_ARMAZENAGEM), with their movement at that location only: the date
        /// of the first entry, the quantities that entered and left, and the first and last exit.
        /// </summary>
        private IQueryable<RelatorioDeLotesIngredientesParaRacoesDTO.Item> QueryItens
        {
            get
            {
                int idLocalRacoes = repositorio.ParametrosDeSistema.ValorDeParametroAsInt("RACOES_ID_LOCAL_DE_ARMAZENAGEM");
                // A parameter value of 0 stops the report with an exception before any query is
                // built.
                if (idLocalRacoes == 0)
                {
                    throw new Exception("Local de armazenagem de ração não parametrizado!");
                }

                // Movements without a lot are excluded before grouping, because the group key is
                // IdLote.Value.
                return from movimento in Db.GetTable<MovimentoDeEstoque>()
                       where movimento.IdLocal == idLocalRacoes && movimento.IdLote != null
                       group movimento by movimento.IdLote.Value into movimentosDoLote
                       join lote in Db.GetTable<LoteDeEstoqueEntity>() on movimentosDoLote.Key equals lote.Id
                       join item in Db.GetTable<ItemDeEstoqueEntity>() on lote.IdItemDeEstoque equals item.Id
                       where movimentosDoLote.Any(m => m.Natureza == "ENTRADA")
                       select new RelatorioDeLotesIngredientesParaRacoesDTO.Item
                       {
                           // DataDeEntrada can use a plain Min because the where clause guarantees
                           // at least one entry. The exit dates are cast to DateTime? so a lot
                           // never consumed gets null first and last use. Entries of 100 and 50
                           // plus one exit of 30 give 150 entered and 30 consumed; natures other
                           // than ENTRADA and SAIDA add to neither total.
                           IdLote = lote.Id,
                           NumeroDoLote = lote.Numero,
                           DataDeValidade = lote.DataDeValidade,
                           IdItemDeEstoque = item.Id,
                           NomeDoItemDeEstoque = item.Nome,
                           DataDeEntrada = movimentosDoLote.Where(m => m.Natureza == "ENTRADA").Min(m => m.DataReferencia),
                           QuantidadeEntrada = movimentosDoLote.Sum(m => m.Natureza == "ENTRADA" ? m.Quantidade : 0m),
                           QuantidadeConsumida = movimentosDoLote.Sum(m => m.Natureza == "SAIDA" ? m.Quantidade : 0m),
                           PrimeiroUso = movimentosDoLote.Where(m => m.Natureza == "SAIDA").Min(m => (DateTime?)m.DataReferencia),
                           UltimoUso = movimentosDoLote.Where(m => m.Natureza == "SAIDA").Max(m => (DateTime?)m.DataReferencia)
                       };
            }
        }
    }
}
