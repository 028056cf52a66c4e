using System;
using System.Collections.Generic;
using System.Linq;
using DataTransfer.DTO;
using Domain.ContabilidadeGerencial;
using Domain.Imobilizado;
using Domain.interfaces;
using Infra.TypeExtension;

namespace BusinessObjects.Imobilizados.Depreciacoes
{
    /// <summary>
    /// Accounts the depreciations of fixed-asset items and removes them. Each accounted
    /// depreciation is a row of its own and an entry (Origem "Depreciacao") debiting the item's
    /// depreciation debit account, on its depreciation cost centre, and crediting its depreciation
    /// credit account. Changes are queued on the repository; the caller commits.
    /// </summary>
    public class DepreciacoesService
    {
        private readonly IRepositorio repositorio;

        public DepreciacoesService(IRepositorio repositorio)
        {
            this.repositorio = repositorio;
        }

        /// <summary>
        /// Each item once a period (month or year, by its frequency): an item already depreciated in
        /// the period of the reference date, or missing what the calculation needs, stops the whole
        /// accounting, all faults reported together. A fully depreciated item gets nothing. Returns
        /// the ids of the depreciations accounted.
        /// </summary>
        public List<int> Contabiliza(ContabilizacaoDeDepreciacoesDTO contabilizacao)
        {
            if (contabilizacao?.IdsItensDeImobilizado == null || contabilizacao.IdsItensDeImobilizado.Count == 0)
                throw new Exception("Nenhum item do imobilizado informado!");
            DateTime data = contabilizacao.DataDeReferencia.Date;
            AnoAgricolaBO ano = contabilizacao.IdAnoAgricola != null ? repositorio.AnosAgricolas.ConsultaAno(contabilizacao.IdAnoAgricola.Value)
                                                                     : repositorio.AnosAgricolas.ConsultaAno(data);
            if (ano == null)
                throw new Exception("Ano agrícola da depreciação não encontrado!");

            var itens = repositorio.ItensDoImobilizado.Lista(contabilizacao.IdsItensDeImobilizado);
            var erros = new List<string>();
            foreach (int id in contabilizacao.IdsItensDeImobilizado.Where(id => itens.All(i => i.Id != id)))
                erros.Add(string.Format("Item do imobilizado {0} não encontrado!", id));
            var anteriores = new Dictionary<int, List<DepreciacaoDeItemDeImobilizadoBO>>();
            foreach (var item in itens)
            {
                erros.AddRange(item.ValidaDepreciacao(data));
                anteriores[item.Id] = repositorio.ItensDoImobilizado.ListaDepreciacoes(new[] { item.Id }, null, null);
                if (item.FrequenciaDeDepreciacao != null && anteriores[item.Id].Any(d => item.InicioDoPeriodo(d.DataDeReferencia) == item.InicioDoPeriodo(data)))
                    erros.Add(string.Format("Depreciação do item {0} já contabilizada no período!", item.Descricao));
            }
            if (erros.Count > 0)
                throw new Exception(string.Join(Environment.NewLine, erros));

            var ids = new List<int>();
            foreach (var item in itens)
            {
                decimal quota = item.CalculaQuota(anteriores[item.Id].Sum(d => d.Valor));
                if (quota == 0)
                    continue;
                var depreciacao = new DepreciacaoDeItemDeImobilizadoBO
                {
                    IdItemDeImobilizado = item.Id,
                    IdAnoAgricola = ano.Id,
                    DataDeReferencia = data,
                    Valor = quota
                };
                repositorio.ItensDoImobilizado.SalvaDepreciacao(depreciacao);
                repositorio.SubmitChanges();
                repositorio.LancamentosContabeis.Salva(contabiliza(item, depreciacao));
                ids.Add(depreciacao.Id);
            }
            return ids;
        }

        /// <summary>
        /// Removes the depreciations of the items (of the year and of the reference date, when
        /// given) with their entries; returns their ids.
        /// </summary>
        public List<int> ExcluiContabilizacao(int? idAnoAgricola, DateTime? dataDeReferencia, IEnumerable<int> idsItensDeImobilizado)
        {
            var ids = repositorio.ItensDoImobilizado.ListaDepreciacoes(idsItensDeImobilizado ?? new int[0], idAnoAgricola, dataDeReferencia)
                                 .Select(d => d.Id).ToList();
            repositorio.LancamentosContabeis.Exclui(DepreciacaoDeItemDeImobilizadoBO.Origem, ids);
            repositorio.ItensDoImobilizado.ExcluiDepreciacoes(ids);
            return ids;
        }

        private LancamentoContabilBO contabiliza(ItemDeImobilizadoBO item, DepreciacaoDeItemDeImobilizadoBO depreciacao)
        {
            var lancamento = new LancamentoContabilBO()
            {
                DataReferencia = depreciacao.DataDeReferencia,
                Historico = string.Format("DEPRECIAÇÃO DE {0}", item.Descricao).Truncate(150),
                IdAnoAgricola = depreciacao.IdAnoAgricola,
                IdEmpresa = item.IdEmpresa,
                IdOrigem = depreciacao.Id,
                NumeroDocumento = string.Format("Depreciação {0}", depreciacao.Id),
                Origem = DepreciacaoDeItemDeImobilizadoBO.Origem,
                Valor = depreciacao.Valor,
                Repositorio = repositorio
            };
            var debito = new LancamentoContabilBO.Partida()
            {
                IdContaContabil = item.IdContaDebitoDepreciacao.Value,
                IdUnidadeDeNegocios = item.IdUnidadeDeNegocio,
                ValorDebito = depreciacao.Valor
            };
            if (item.IdCentroDeCustoDepreciacao != null)
            {
                var centroDeCusto = repositorio.CentrosDeCustos.Consulta(item.IdCentroDeCustoDepreciacao.Value)
                                    ?? throw new Exception(string.Format("Centro de custos {0} não encontrado!", item.IdCentroDeCustoDepreciacao));
                debito.IdCentroDeCustos = centroDeCusto.Id;
                debito.IdUnidadeDeNegocios = centroDeCusto.IdUnidade;
            }
            lancamento.AdicionaPartida(debito);
            lancamento.AdicionaPartida(new LancamentoContabilBO.Partida()
            {
                IdContaContabil = item.IdContaCreditoDepreciacao.Value,
                ValorCredito = depreciacao.Valor
            });
            lancamento.Valida();
            return lancamento;
        }
    }
}
