/*
 * Builds a balance for each field from three separate queries merged in memory. The first gives
 * the fields with their names. The second sums the delivery-slip weights per field. The third
 * takes the posted entry lines, matched to a field by cost centre and agricultural year. The loop
 * then derives production, productivity, revenues, costs and margins for each field from its own
 * lines. No period filter applies: every field that joins to a year, farm, plot and crop is
 * reported.
 */
using System.Collections.Generic;
using System.Linq;
using DataAccess.Entity;
using DataTransfer.DTO;
using Domain.entity;

namespace DataAccess.Reader
{
    public class BalancoDeLavouraReader : BasicReader
    {
        /// <summary>
        /// Every field with its balance: the production is the net weight of its delivery slips
        /// (Romaneio), the values are the posted (not forecast) entry lines on its cost centre in its
        /// agricultural year, by the account's DRE group: revenues (credit minus debit) of
        /// "RECEITA BRUTA", deductions of "DEDUÇÕES DA RECEITA BRUTA", variable costs on the accounts
        /// with a TipoDeCustoVariavel and fixed costs on the other accounts of "CUSTOS",
        /// "CUSTOS DOS PRODUTOS VENDIDOS" and "DESPESAS" (debit minus credit).
        /// </summary>
        public List<BalancoDeLavouraDTO> ListaBalancos()
        {
            // The inner joins drop any field lacking a year, farm, plot or crop. The variety is a
            // left join, so NomeDaVariedade is null when the field has none.
            var balancos = (from lavoura in Db.GetTable<Lavoura>()
                            join ano in Db.GetTable<AnoAgricolaEntity>() on lavoura.IdAnoAgricola equals ano.Id
                            join fazenda in Db.GetTable<Fazenda>() on lavoura.IdFazenda equals fazenda.Id
                            join talhao in Db.GetTable<Talhao>() on lavoura.IdTalhao equals talhao.Id
                            join cultura in Db.GetTable<CulturaEntity>() on lavoura.IdCultura equals cultura.Id
                            join variedade in Db.GetTable<VariedadeEntity>() on lavoura.IdVariedade equals (int?)variedade.Id into variedades
                            from variedade in variedades.DefaultIfEmpty()
                            orderby ano.AnoFormatado, lavoura.Safra, fazenda.Nome, talhao.Codigo
                            select new BalancoDeLavouraDTO
                            {
                                IdLavoura = lavoura.Id,
                                AnoAgricola = ano.AnoFormatado,
                                Safra = lavoura.Safra,
                                CodigoDoTalhao = talhao.Codigo,
                                NomeDaFazenda = fazenda.Nome,
                                NomeDaCultura = cultura.Nome,
                                NomeDaVariedade = variedade.Nome,
                                DataDePlantioInicial = lavoura.DataDePlantioInicial,
                                DataDePlantioFinal = lavoura.DataDePlantioFinal,
                                AreaDaLavoura = lavoura.Area
                            }).ToList();

            // Slips without a field are excluded. The rest are grouped in SQL and summed by net
            // destination weight.
            var producoes = (from romaneio in Db.GetTable<RomaneioEntity>()
                             where romaneio.IdLavoura != null
                             group romaneio by romaneio.IdLavoura into g
                             select new { IdLavoura = g.Key.Value, Peso = g.Sum(r => r.PesoLiquidoDestino) }).ToDictionary(p => p.IdLavoura, p => (decimal)p.Peso);

            // An entry line with no cost centre is compared as 0. A line is counted for every
            // field that shares its cost centre and year. Saldo is debit minus credit, and
            // forecast entries are excluded.
            var partidas = (from partida in Db.GetTable<PartidaContabil>()
                            join lancamento in Db.GetTable<LancamentoContabilEntity>() on partida.IdLancamento equals lancamento.Id
                            join lavoura in Db.GetTable<Lavoura>() on new { IdCentroDeCusto = partida.IdCentroDeCusto ?? 0, lancamento.IdAnoAgricola } equals new { lavoura.IdCentroDeCusto, lavoura.IdAnoAgricola }
                            join conta in Db.GetTable<ContaContabilEntity>() on partida.IdContaContabil equals conta.Id
                            where !lancamento.IsPrevisao
                            select new { IdLavoura = lavoura.Id, conta.GrupoDoDRE, conta.TipoDeCustoVariavel, Saldo = (partida.ValorDebito ?? 0m) - (partida.ValorCredito ?? 0m) })
                           .ToLookup(p => p.IdLavoura);

            // Fixed costs come only from these DRE groups. Variable costs come from any group.
            var gruposDeCustos = new[] { "CUSTOS", "CUSTOS DOS PRODUTOS VENDIDOS", "DESPESAS" };

            foreach (var balanco in balancos)
            {
                // The lookup returns an empty sequence for a field with no lines, so all its sums
                // below are zero.
                var daLavoura = partidas[balanco.IdLavoura].ToList();
                balanco.ProducaoDaLavoura = producoes.TryGetValue(balanco.IdLavoura, out var producao) ? producao : 0m;
                // Production per unit of area: 120000 over an area of 40 gives 3000. A zero area
                // gives 0 instead of dividing.
                balanco.Produtividade = balanco.AreaDaLavoura > 0m ? balanco.ProducaoDaLavoura / balanco.AreaDaLavoura : 0m;
                // Revenue lines are credits, so the debit-minus-credit sum is negated: a credit of
                // 1000 gives Saldo -1000 and ReceitaBruta 1000.
                balanco.ReceitaBruta = -daLavoura.Where(p => p.GrupoDoDRE == "RECEITA BRUTA").Sum(p => p.Saldo);
                balanco.DeducoesDasReceitas = daLavoura.Where(p => p.GrupoDoDRE == "DEDUÇÕES DA RECEITA BRUTA").Sum(p => p.Saldo);
                balanco.ReceitaLiquida = balanco.ReceitaBruta - balanco.DeducoesDasReceitas;
                // Any account with a TipoDeCustoVariavel counts as variable, whatever its DRE
                // group. Those accounts are then kept out of fixed costs on the next line.
                balanco.CustosVariaveis = daLavoura.Where(p => p.TipoDeCustoVariavel != null).Sum(p => p.Saldo);
                balanco.CustosFixos = daLavoura.Where(p => p.TipoDeCustoVariavel == null && gruposDeCustos.Contains(p.GrupoDoDRE)).Sum(p => p.Saldo);
                balanco.CustoTotal = balanco.CustosVariaveis + balanco.CustosFixos;
                // With ReceitaLiquida 900, CustosVariaveis 300 and CustosFixos 200, the
                // contribution margin is 600 and the net margin is 400.
                balanco.MargemDeContribuicao = balanco.ReceitaLiquida - balanco.CustosVariaveis;
                balanco.MargemLiquida = balanco.ReceitaLiquida - balanco.CustoTotal;
            }

            return balancos;
        }
    }
}
