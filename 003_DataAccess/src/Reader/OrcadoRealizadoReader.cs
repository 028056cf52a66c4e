using System;
using System.Collections.Generic;
using System.Linq;
using DataAccess.Entity;
using DataTransfer.DTO;
using Domain.entity;

namespace DataAccess.Reader
{
    public class OrcadoRealizadoReader : BasicReader
    {
        /// <summary>
        /// Budget against actual of the given budgets, one Verba per budgeted account: the amounts
        /// budgeted per month and, by competence ("Competência"), the posted (not forecast) entry
        /// lines on the account dated within each budget's period, as debit minus credit, in the
        /// month of their date. Call Calcula for the differences and percentages.
        /// </summary>
        public OrcadoRealizadoDTO ConsultaOrcadoRealizado(List<int> idsOrcamentos, string regime)
        {
            if (regime != "Competência")
                throw new Exception("Regime não suportado: " + regime);

            var orcamentos = Db.GetTable<OrcamentoEntity>().Where(o => idsOrcamentos.Contains(o.Id)).ToList();

            var verbas = (from verba in Db.GetTable<VerbaDeOrcamentoEntity>()
                          join conta in Db.GetTable<ContaContabilEntity>() on verba.IdContaContabil equals conta.Id
                          where idsOrcamentos.Contains(verba.IdOrcamento)
                          select new { verba.IdContaContabil, conta.Classificacao, conta.Nome, verba.Competencia, verba.Valor }).ToList();

            var resultado = new OrcadoRealizadoDTO();
            foreach (var conta in verbas.GroupBy(v => v.IdContaContabil).OrderBy(g => g.First().Classificacao))
            {
                var linha = new OrcadoRealizadoDTO.VerbaDTO { IdConta = conta.Key, DescricaoDaConta = conta.First().Classificacao + " - " + conta.First().Nome };
                foreach (var verba in conta)
                    linha.Soma(verba.Competencia.Month, verba.Valor, 0m);
                resultado.Verbas.Add(linha);
            }

            var idsContas = resultado.Verbas.Select(v => v.IdConta).ToList();
            foreach (var orcamento in orcamentos)
            {
                var partidas = (from partida in Db.GetTable<PartidaContabil>()
                                join lancamento in Db.GetTable<LancamentoContabilEntity>() on partida.IdLancamento equals lancamento.Id
                                where !lancamento.IsPrevisao && idsContas.Contains(partida.IdContaContabil)
                                      && lancamento.DataReferencia >= orcamento.DataInicial && lancamento.DataReferencia <= orcamento.DataFinal
                                select new { partida.IdContaContabil, lancamento.DataReferencia, Saldo = (partida.ValorDebito ?? 0m) - (partida.ValorCredito ?? 0m) }).ToList();
                foreach (var partida in partidas)
                    resultado.Verbas.First(v => v.IdConta == partida.IdContaContabil).Soma(partida.DataReferencia.Month, 0m, partida.Saldo);
            }

            return resultado;
        }
    }
}
