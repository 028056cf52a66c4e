/*
 * Builds the variable-cost budget of one budget version. It reads the version first, then loads
 * its cost rows with their account names and the fields of its agricultural year and season. It
 * then walks the fields in memory, matching each one's costs, grouping them by account, dividing
 * by area and totalling. A field with no cost rows still appears, with no accounts and zero cost.
 */
using System;
using System.Linq;
using DataAccess.Entity;
using DataTransfer.DTO;
using Domain.entity;
using static DataTransfer.DTO.OrcamentoAgricolaDTO;

namespace DataAccess.Reader
{
    public class OrcamentoAgricolaReader : BasicReader
    {
        /// <summary>
        /// The variable-cost budget of a version: every field of the version's agricultural year
        /// and season with its cost per accounting account (only the filter's account when it is
        /// not zero), the field's total and cost per unit of area (over the area entered on the
        /// sheet, the field's area when none was), and the version's total.
        /// </summary>
        public OrcamentoAgricolaDTO ConsultaOrcamento(FiltroOrcamentoAgricolaDTO filtro)
        {
            // The version supplies the agricultural year and season that select the fields further
            // down.
            var versao = Db.GetTable<VersaoDeOrcamentoAgricolaEntity>().Cast<VersaoDeOrcamentoAgricolaEntity>().Where(v => v.Id == filtro.IdVersao).FirstOrDefault();
            if (versao == null)
            {
                // An unknown version id throws instead of returning an empty budget.
                throw new Exception("Versão de orçamento não encontrada!");
            }
            // All cost rows of the version are loaded into memory once and then matched to fields
            // per field. An IdContaContabil of zero in the filter means every account.
            var custos = (from custo in Db.GetTable<CustoVariavelDeLavouraEntity>()
                          join conta in Db.GetTable<ContaContabilEntity>() on custo.IdContaContabil equals conta.Id
                          where custo.IdVersao == filtro.IdVersao && (filtro.IdContaContabil == 0 || custo.IdContaContabil == filtro.IdContaContabil)
                          select new { custo.IdLavoura, custo.IdContaContabil, conta.Nome, custo.CustoVariavelTotal, custo.AreaInformada }).ToList();
            // Ordering by plot code, then planting order, fixes the order of Lavouras in the
            // result.
            var lavouras = (from lavoura in Db.GetTable<Lavoura>()
                            join talhao in Db.GetTable<Talhao>() on lavoura.IdTalhao equals talhao.Id
                            join cultura in Db.GetTable<CulturaEntity>() on lavoura.IdCultura equals cultura.Id
                            where lavoura.IdAnoAgricola == versao.IdAnoAgricola && lavoura.Safra == versao.Safra
                            orderby talhao.Codigo, lavoura.OrdemDePlantio
                            select new { lavoura.Id, lavoura.Area, talhao.Codigo, NomeDaCultura = cultura.Nome }).ToList();

            var orcamento = new OrcamentoAgricolaDTO() { IdVersao = versao.Id, IdAnoAgricola = versao.IdAnoAgricola, Safra = versao.Safra };
            orcamento.Lavouras = lavouras.Select(lavoura =>
            {
                var custosDaLavoura = custos.Where(c => c.IdLavoura == lavoura.Id).ToList();
                // The first non-null entered area among the field's cost rows wins, and later ones
                // are ignored. For example, rows with null and 12.5 give an area of 12.5. If no
                // row has an entered area, the field's own area is used.
                var area = custosDaLavoura.Where(c => c.AreaInformada != null).Select(c => c.AreaInformada).FirstOrDefault() ?? lavoura.Area;
                // A zero area yields zero instead of dividing by zero. Results are rounded to 2
                // places: a total of 1000 over 12.5 gives 80.00. Each account is rounded on its
                // own, so the accounts' per-area values may not add up to the field's value.
                Func<decimal, decimal> porArea = total => area == decimal.Zero ? decimal.Zero : Decimal.Round(total / area, 2);
                // Grouping by both account id and name gives one ContaDTO per account; the list is
                // then sorted by account name.
                var contas = custosDaLavoura.GroupBy(c => new { c.IdContaContabil, c.Nome })
                                            .Select(g => new ContaDTO()
                                            {
                                                IdContaContabil = g.Key.IdContaContabil,
                                                NomeDaConta = g.Key.Nome,
                                                CustoTotal = g.Sum(c => c.CustoVariavelTotal),
                                                CustoPorUnidadeDeArea = porArea(g.Sum(c => c.CustoVariavelTotal))
                                            })
                                            .OrderBy(c => c.NomeDaConta)
                                            .ToList();
                // The field total adds the unrounded account totals; only the per-area figures are
                // rounded.
                var total = contas.Sum(c => c.CustoTotal);
                return new LavouraDTO()
                {
                    IdLavoura = lavoura.Id,
                    Descricao = string.Format("{0} - {1}", lavoura.Codigo, lavoura.NomeDaCultura),
                    Area = area,
                    Contas = contas,
                    CustoTotal = total,
                    CustoPorUnidadeDeArea = porArea(total)
                };
            }).ToList();
            // The version total is the sum of the field totals.
            orcamento.CustoTotal = orcamento.Lavouras.Sum(l => l.CustoTotal);
            return orcamento;
        }
    }
}
