/*
 * Builds a list of grain sale delivery confirmations that match a filter of companies, clients,
 * state registrations, a date period or one contract. It then enriches each confirmation in memory
 * with the contract splits of its outgoing invoice item, its contract appropriations and the bill
 * (fatura) that covers it. Bills are found through the QueryFaturas join and matched to each
 * split's contract. When a contract is chosen, returns are also loaded and given a bill by the
 * same matching rule.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DataAccess.Context;
using DataTransfer.DTO;
using Domain.interfaces;
using DataAccess.Entity;

namespace DataAccess.Reader
{
    ///<summary>Classe que implementa um reader de confirmações de entrega de contratos de venda de grãos.</summary>
    public partial class ConfirmacoesDeEntregaReader : BasicReader
    {
        /// <summary>
        /// Yields one row per pair of outgoing invoice item and bill item whose origin is that
        /// invoice, so a bill can appear several times for the same invoice.
        /// </summary>
        IQueryable<Fatura> QueryFaturas
        {
            get
            {
                var queryNotas = Db.GetTable<NotaFiscalDeSaidaEntity>();
                var queryItensDeNota = Db.GetTable<ItemDeNotaFiscalDeSaidaEntity>();

                var queryItensDeNotaComNota = from nota in queryNotas
                                              join itemDeNota in queryItensDeNota on nota.Id equals itemDeNota.IdNota
                                              select new { nota, itemDeNota };

                var queryItensDeCompraDeFatura = Db.GetTable<ItemDeFaturaEntity>();
                return from registroComNota in queryItensDeNotaComNota
                       join itemDeFatura in queryItensDeCompraDeFatura on new { TipoDeOrigem = "NF DE SAÍDA", IdOrigem = registroComNota.nota.Id } equals new { itemDeFatura.TipoDeOrigem, itemDeFatura.IdOrigem }
                       select new Fatura
                       {
                           DataDeSaida = registroComNota.nota.DataDeSaida,
                           IdCliente = registroComNota.nota.IdCliente,
                           IdContrato = itemDeFatura.IdContrato,
                           IdEmpresa = registroComNota.nota.IdEmpresa,
                           IdFatura = itemDeFatura.IdFatura,
                           IdInscricaoEstadual = registroComNota.nota.IdInscricaoEstadual.Value,
                           IdNota = registroComNota.nota.Id
                       };
            }
        }

        /// <summary>Método que lista confirmações de entrega de mercadorias de acordo com um filtro.</summary>
        public ConfirmacoesDeEntregaDTO ListaConfirmacoes(FiltroDeConfirmacoesDeEntregaDTO filtro)
        {
            // idContrato stays 0 when no contract is chosen; the two contract subqueries below are
            // then only reached through conditions that isFiltrarContrato switches off.
            int idContrato = 0;
            var isFiltrarContrato = filtro.IdContrato != null;
            if (isFiltrarContrato)
                idContrato = filtro.IdContrato.GetValueOrDefault();

            // Without an explicit company filter, results are limited to the companies the
            // repository reports as permitted.
            var idsEmpresas = filtro.IsFiltrarEmpresas ? filtro.IdsEmpresas : repositorio.Empresas.ListaIdsDasEmpresasPermitidas();
            var idsClientes = filtro.IdsClientes ?? new List<int>();
            var idsInscricoesEstaduais = filtro.IdsInscricoesEstaduais ?? new List<int>();
            var confirmacoes = new ConfirmacoesDeEntregaDTO();
            // Choosing a contract overrides the period, so dates are ignored whenever
            // filtro.IdContrato has a value.
            var isConsiderarDataInicial = !isFiltrarContrato && filtro.Periodo.ConsiderarDataInicial;
            var isConsiderarDataFinal = !isFiltrarContrato && filtro.Periodo.ConsiderarDataFinal;
            // MinValue and MaxValue are placeholders; the where clauses skip the date comparison
            // when the matching flag is false.
            var dataInicial = isConsiderarDataInicial ? filtro.Periodo.DataInicial : DateTime.MinValue;
            var dataFinal = isConsiderarDataFinal ? filtro.Periodo.DataFinal : DateTime.MaxValue;
            // The cast to int? lets Contains compare against the nullable IdItemDeConfirmacao of a
            // confirmation.
            var queryItensApropriadosAoContrato = Db.GetTable<ApropriacaoDeEntregaAContratoDeVendaEntity>().Where(apropriacao => apropriacao.IdContrato == idContrato).Select(apropriacao => (int?)apropriacao.IdItemDeConfirmacaoDeEntrega);
            var queryItensRateadosAoContrato = Db.GetTable<ApropriacaoDeItemDeNotaFiscalDeSaidaAContratoDeVendaEntity>().Where(rateio => rateio.IdContrato == idContrato).Select(rateio => rateio.IdItemDeNota);
            // Under a contract filter, a confirmation passes if its invoice item was split to the
            // contract or its confirmation item was appropriated to it.
            var confirmacoesFiltradas = from confirmacao in QueryConfirmacoes
                                        where idsEmpresas.Contains(confirmacao.IdEmpresa) &&
                                              (!filtro.IsFiltrarClientes || idsClientes.Contains(confirmacao.IdCliente)) &&
                                              (!filtro.IsFiltrarInscricoesEstaduais || idsInscricoesEstaduais.Contains(confirmacao.IdInscricaoEstadual)) &&
                                              (!isConsiderarDataInicial || confirmacao.DataDeSaida >= dataInicial) &&
                                              (!isConsiderarDataFinal || confirmacao.DataDeSaida <= dataFinal)
                                              && (!isFiltrarContrato || queryItensRateadosAoContrato.Contains(confirmacao.IdItemDeNota) || queryItensApropriadosAoContrato.Contains(confirmacao.IdItemDeConfirmacao))
                                        select confirmacao;
            // Materialising here means every later step works on these objects in memory.
            confirmacoes.Confirmacoes = confirmacoesFiltradas.ToList();

            List<ConfirmacoesDeEntregaDTO.RateioPorContrato> ObterRateios()
            {
                // Divide a consulta em lotes de modo a obter os resultados com um bom desempenho
                var idsItensDeNota = confirmacoes.Confirmacoes.Select(c => c.IdItemDeNota).Distinct().ToList();
                var listaDeRateios = new List<ConfirmacoesDeEntregaDTO.RateioPorContrato>();
                // Batches of 2000 keep each Contains list bounded; for 4500 ids the loop runs at i
                // = 0, 2000 and 4000, giving batches of 2000, 2000 and 500.
                for (int i = 0; i < idsItensDeNota.Count; i += 2000)
                {
                    var lote = idsItensDeNota.Skip(i).Take(2000).ToList();
                    var queryRateio = from rateio in Db.GetTable<ApropriacaoDeItemDeNotaFiscalDeSaidaAContratoDeVendaEntity>()
                                      join contrato in Db.GetTable<ContratoDeVendaDeGraosEntity>() on rateio.IdContrato equals contrato.Id
                                      where lote.Contains(rateio.IdItemDeNota)
                                      orderby rateio.Id
                                      select new ConfirmacoesDeEntregaDTO.RateioPorContrato
                                      {
                                          IdItemDeNota = rateio.IdItemDeNota,
                                          IdContrato = rateio.IdContrato,
                                          NumeroDoContrato = contrato.Numero,
                                          NumeroDoContratoDoCliente = contrato.NumeroDoContratoDoCliente,
                                          CriterioDePesoEClassificacao = contrato.Criterio,
                                          Quantidade = rateio.Quantidade,
                                          ValorLiquido = rateio.ValorLiquido
                                      };
                    listaDeRateios.AddRange(queryRateio);
                }
                return listaDeRateios;
            }

            var rateios = ObterRateios().ToLookup(r => r.IdItemDeNota);
            foreach (var confirmacao in confirmacoes.Confirmacoes)
                confirmacao.RateioDaNota = rateios.Contains(confirmacao.IdItemDeNota) ? rateios[confirmacao.IdItemDeNota].ToList() : null;

            // Invoice ids are gathered only under a contract filter, because that is the only case
            // where the bill query restricts by invoice.
            var idsNotas = isFiltrarContrato
                           ? confirmacoes.Confirmacoes.Select(c => c.IdNota).Distinct().ToList()
                           : new List<int>();

            // Bills are filtered by the same company, client, registration and date rules as the
            // confirmations.
            var faturasFiltradas = from fatura in QueryFaturas
                                   where idsEmpresas.Contains(fatura.IdEmpresa) &&
                                         (!filtro.IsFiltrarClientes || idsClientes.Contains(fatura.IdCliente)) &&
                                         (!filtro.IsFiltrarInscricoesEstaduais || idsInscricoesEstaduais.Contains(fatura.IdInscricaoEstadual)) &&
                                         (!isConsiderarDataInicial || fatura.DataDeSaida >= dataInicial) &&
                                         (!isConsiderarDataFinal || fatura.DataDeSaida <= dataFinal) &&
                                         (!isFiltrarContrato || idsNotas.Contains(fatura.IdNota))
                                   select fatura;

            var faturasLookup = faturasFiltradas.ToLookup(f => f.IdNota);
            foreach (var confirmacao in confirmacoes.Confirmacoes)
                confirmacao.IdFatura = faturasLookup[confirmacao.IdNota].Any() ? faturasLookup[confirmacao.IdNota].First().IdFatura : (int?)null;

            // Appropriations are grouped by confirmation item; items with a null id or no entry
            // are given null.
            var queryApropriacoesPorContratoDeConfirmacao = QueryApropriacoes.ToLookup(a => a.IdItemDeConfirmacaoDeEntrega);
            foreach (var itemConfirmacao in confirmacoes.Confirmacoes)
                itemConfirmacao.Apropriacoes = itemConfirmacao.IdItemDeConfirmacao != null && queryApropriacoesPorContratoDeConfirmacao.Contains(itemConfirmacao.IdItemDeConfirmacao.Value) ? queryApropriacoesPorContratoDeConfirmacao[itemConfirmacao.IdItemDeConfirmacao.Value].ToList() : null;

            // Picks the first bill of the invoice that has no contract, is for this split's
            // contract, or is for a contract unrelated to the invoice. With invoice contracts {10,
            // 20} and bills F1 (contract 20) and F2 (contract 10), the split for contract 10 gets
            // F2, since F1 belongs to the other contract.
            int? faturaDoContrato(IEnumerable<Fatura> faturasDaNota, int idContratoDoRateio, List<int> idsContratosDaNota)
            {
                return faturasDaNota.Where(f =>
                                           f.IdContrato == null ||
                                           f.IdContrato == idContratoDoRateio ||
                                           !idsContratosDaNota.Contains(f.IdContrato.Value))
                                    .Select(f => (int?)f.IdFatura)
                                    .FirstOrDefault();
            }
            foreach (var confirmacao in confirmacoes.Confirmacoes)
                if (confirmacao.RateioDaNota != null)
                {
                    var faturasDaNota = faturasLookup[confirmacao.IdNota];
                    // The invoice's contracts combine this confirmation's splits and
                    // appropriations; a null appropriation list counts as empty.
                    var idsContratosDaNota = confirmacao.RateioDaNota.Select(r => r.IdContrato).Union((confirmacao.Apropriacoes ?? new List<ConfirmacoesDeEntregaDTO.ApropriacaoPorContrato>()).Select(a => a.IdContrato)).ToList();
                    foreach (var rateioContrato in confirmacao.RateioDaNota)
                        rateioContrato.IdFatura = faturaDoContrato(faturasDaNota, rateioContrato.IdContrato, idsContratosDaNota);
                }

            // Returns are only loaded when a contract is chosen; otherwise an empty list keeps the
            // loop below from running.
            confirmacoes.Devolucoes = isFiltrarContrato ? ObterDevolucoes() : new List<ConfirmacoesDeEntregaDTO.Devolucao>();

            // Unlike the per-confirmation list above, this collects contracts from every
            // confirmation that shares the invoice.
            List<int> contratosDaNota(int idNota)
                => confirmacoes
                    .Confirmacoes.Where(c => c.IdNota == idNota && c.RateioDaNota != null)
                    .SelectMany(c => c.RateioDaNota, (c, r) => r.IdContrato)
                        .Union(confirmacoes
                                .Confirmacoes.Where(c => c.IdNota == idNota && c.Apropriacoes != null)
                                .SelectMany(c => c.Apropriacoes, (c, a) => a.IdContrato)).ToList();

            foreach (var devolucao in confirmacoes.Devolucoes)
            {
                // Applies the same bill rule over all outgoing invoices a return refers to and
                // keeps the highest matching bill id. Max over no matches gives null.
                devolucao.IdFatura = devolucao.PartesPorNotaDeSaida.SelectMany(
                    p => faturasLookup[p.IdNotaDeSaida],
                    (p, f) => new { p, f }).Where(a =>
                    a.f.IdContrato == null ||
                    a.f.IdContrato == devolucao.IdContrato ||
                    !contratosDaNota(a.p.IdNotaDeSaida).Contains(a.f.IdContrato.Value))
                .Select(a => (int?)a.f.IdFatura)
                .Max();
            }

            confirmacoes.Normaliza();

            return confirmacoes;
        }

        /// <summary>
        /// Supplies the permitted company ids used when the filter does not name companies.
        /// </summary>
        readonly IRepositorio repositorio = new Repositorio();

        /// <summary>
        /// In-memory row of the QueryFaturas projection, linking a bill to an outgoing invoice and
        /// optionally to a contract.
        /// </summary>
        class Fatura
        {
            public int IdFatura { get; set; }
            /// <summary>
            /// A null contract marks a bill item that the matching rules accept for any contract of
            /// the invoice.
            /// </summary>
            public int? IdContrato { get; set; }
            public int IdNota { get; set; }
            public int IdEmpresa { get; set; }
            public int IdCliente { get; set; }
            public int IdInscricaoEstadual { get; set; }
            public DateTime DataDeSaida { get; set; }
        }
    }
}
