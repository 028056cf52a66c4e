/*
 * Builds the apportionment report rows for the permitted companies and picks out the journal entry
 * ids that match chosen report rows. ConsultaRelatorio reads a system parameter to choose between
 * two paths. The accrual path is a grouped query over the apportionment view. The cash path loads
 * items and credits separately and joins them on an account/cost-center key. CreditoDeRateio
 * supplies that key through GetHashCode, in the same format built for items, so the two must stay
 * in sync.
 */
using DataAccess.Repository;
using DataTransfer.DTO;
using Domain.entity;
using System;
using System.Linq;

namespace DataAccess.Reader
{
    public partial class RateiosReader : BasicReader
    {
        public RelatorioDeRateioDTO ConsultaRelatorio(int idAnoAgricola, DateTime? dataInicial, DateTime? dataFinal)
        {
            var relatorio = new RelatorioDeRateioDTO();
            var idsEmpresas = new EmpresaRepository().ListaIdsDasEmpresasPermitidas();
            // When the parameter is false the accrual query runs with the agricultural year
            // filter; the cash path does not use idAnoAgricola.
            var isRegimeDeCaixa = new ParametroDeSistemaRepository().ValorDeParametroAsBool("RATEIO_EM_REGIME_DE_CAIXA");

            if(!isRegimeDeCaixa)
            {
                var itens = recuperaItensRegimeDeCompetencia(idsEmpresas, idAnoAgricola, dataInicial, dataFinal);
                relatorio.Itens = itens.ToList();
            }
            else
            {
                var itens = recuperaItensRegimeDeCaixa(idsEmpresas, dataInicial, dataFinal);
                var creditosDeRateios = recuperaCreditosDeRateios(dataInicial, dataFinal);

                relatorio.Itens = itens.ToList();
                // Credits are keyed by their own GetHashCode; ToDictionary rejects duplicate keys,
                // so each account/cost-center pair may appear only once among the credits.
                var creditosPorItem = creditosDeRateios.ToDictionary(r => r.GetHashCode());
                foreach (var item in relatorio.Itens)
                {
                    // Same format as CreditoDeRateio.GetHashCode: account 42 and cost center 7
                    // give "0000420007". Company is not part of the key, so items of different
                    // companies sharing account and cost center get the same credit. Items without
                    // a match keep the value set by the item query.
                    var hash = (item.IdConta.ToString("000000") + item.IdCentroDeCusto.ToString("0000")).GetHashCode();
                    if (creditosPorItem.ContainsKey(hash))
                        item.CreditosDeRateio = creditosPorItem[hash].Valor;
                }
            }

            return relatorio;
        }

        private IQueryable<RelatorioDeRateioDTO.Item> recuperaItensRegimeDeCompetencia(System.Collections.Generic.List<int> idsEmpresas, int idAnoAgricola, DateTime? dataInicial, DateTime? dataFinal)
        {
            // An idAnoAgricola of zero and null dates switch off their filters; the query stays
            // deferred until the caller calls ToList.
            var rateios = Db.GetTable<DBView.RateioDBView>()
                .Where(rateio =>idsEmpresas.Contains(rateio.IdEmpresa) && (idAnoAgricola == 0 || rateio.IdAnoAgricola == idAnoAgricola) &&
                                (dataInicial == null || rateio.DataReferencia >= dataInicial) &&
                                (dataFinal == null || rateio.DataReferencia <= dataFinal));
            // Names are grouped together with the ids so they can be projected; groups whose three
            // sums are all zero are dropped.
            var itens = rateios.GroupBy(rateio => new
            {
                rateio.IdEmpresa,
                rateio.IdCentroDeCusto,
                rateio.IdContaContabil,

                rateio.NomeDaEmpresa,
                rateio.NomeDoCentroDeCusto,
                rateio.ClassificacaoDaConta,
                rateio.CodigoReduzidoDaConta,
                rateio.NomeDaConta,
            }).Select(grupo => new RelatorioDeRateioDTO.Item
            {
                IdEmpresa = grupo.Key.IdEmpresa,
                IdCentroDeCusto = grupo.Key.IdCentroDeCusto,
                IdConta = grupo.Key.IdContaContabil,

                NomeDaEmpresa = grupo.Key.NomeDaEmpresa,
                NomeDoCentroDeCusto = grupo.Key.NomeDoCentroDeCusto,
                ClassificacaoDaConta = grupo.Key.ClassificacaoDaConta,
                CodigoReduzidoDaConta = grupo.Key.CodigoReduzidoDaConta,
                NomeDaConta = grupo.Key.NomeDaConta,
                Debitos = grupo.Sum(rateio => rateio.ValorDebitos),
                CreditosDeRateio = grupo.Sum(rateio => rateio.ValorCreditosDeRateio),
                OutrosCreditos = grupo.Sum(rateio => rateio.ValorOutrosCreditos),
            }).Where(r => r.Debitos != 0 ||
                         r.CreditosDeRateio != 0 ||
                         r.OutrosCreditos != 0);

            return itens;
        }

        public System.Collections.Generic.List<int> ListaLancamentosParaReclassificacaoDeAnoAgricola(FiltroDeLancamentosDoRelatorioDeRateioDTO filtro)
        {
            var idsEmpresas = filtro.Itens.Select(i => i.IdEmpresa).Distinct().ToList();
            var idsCentrosDeCustos = filtro.Itens.Select(i => i.IdCentroDeCusto).Distinct().ToList();
            var idsContas = filtro.Itens.Select(i => i.IdConta).Distinct().ToList();
            // Separate id lists narrow the query in the database but also admit cross
            // combinations: items (1,10,100) and (2,20,200) would let (1,20,100) through. The
            // exact triples are therefore checked in memory after AsEnumerable.
            var itensSelecionados = new System.Collections.Generic.HashSet<(int IdEmpresa, int IdCentroDeCusto, int IdConta)>(filtro.Itens.Select(i => (i.IdEmpresa, i.IdCentroDeCusto, i.IdConta)));                

            // Forecast entries and entries with the origins Rateio or RateioPorCapacidade are
            // excluded, and only partidas with a cost center count. Ids come back distinct and
            // ascending; an empty filtro.Itens gives an empty list.
            return Db.GetTable<Entity.LancamentoContabilEntity>().Join(Db.GetTable<PartidaContabil>(), lancamento => lancamento.Id, partida => partida.IdLancamento,
                            (lancamento, partida)=>new { lancamento, partida})
                    .Where(h=> h.lancamento.IdAnoAgricola        == filtro.IdAnoAgricola
                            && !h.lancamento.IsPrevisao
                            && h.lancamento.Origem               != "Rateio"
                            && h.lancamento.Origem               != "RateioPorCapacidade"
                            && h.partida.IdCentroDeCusto         != null
                            && idsEmpresas.Contains(h.lancamento.IdEmpresa)
                            && idsCentrosDeCustos.Contains(h.partida.IdCentroDeCusto.Value)
                            && idsContas.Contains(h.partida.IdContaContabil)
                            && (filtro.DataInicial == null || h.partida.DataReferencia >= filtro.DataInicial)
                            && (filtro.DataFinal   == null || h.partida.DataReferencia <= filtro.DataFinal))
                    .Select(h => new { Id = h.lancamento.Id,  IdEmpresa = h.lancamento.IdEmpresa, IdCentroDeCusto = h.partida.IdCentroDeCusto.Value, IdContaContabil = h.partida.IdContaContabil})
                    .AsEnumerable()
                    .Where(p => itensSelecionados.Contains((p.IdEmpresa, p.IdCentroDeCusto, p.IdContaContabil)))
                    .Select(p => p.Id).Distinct().OrderBy(id => id)
                    .ToList();                
        }

        private class CreditoDeRateio
        {
            /// <summary>
            /// Getters are private, so only GetHashCode reads these; its key format must match the
            /// one built for items in ConsultaRelatorio.
            /// </summary>
            public int IdContaContabil { private get; set; }
            public int IdCentroDeCusto { private get; set; }

            public decimal Valor { get; set; }

            public override int GetHashCode()
            {
                return (IdContaContabil.ToString("000000") + IdCentroDeCusto.ToString("0000")).GetHashCode();
            }
        }
    }
}
