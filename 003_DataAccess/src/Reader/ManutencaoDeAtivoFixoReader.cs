/*
 * Reads maintenance rows from a database view through two helpers. filtra builds the filtered
 * query from optional dates, an agricultural year and item ids; projeta orders that query by date
 * and id and maps it to the DTO. The listing and the single lookup use both helpers. The summary
 * and the per-year cost report read the filtered rows into memory and group them there. The meter
 * history reads the maintenance table and the reset table directly, not the view.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DataAccess.DBView;
using DataAccess.Entity;
using DataTransfer.DTO;

namespace DataAccess.Reader
{
    /// <summary>
    /// The maintenances of the fixed assets (viewManutencaoDeAtivoFixo): listed, summed up per item
    /// and per item and year, and an item's meter history.
    /// </summary>
    public class ManutencaoDeAtivoFixoReader : BasicReader
    {
        public List<ManutencaoDeAtivoFixoDTO> ListaManutencoes(FiltroDeManutencoesDeAtivoFixoDTO filtro)
        {
            // A null filter passes nulls to every condition, so all maintenances are listed.
            return projeta(filtra(filtro?.DataInicial, filtro?.DataFinal, filtro?.IdAnoAgricola, filtro?.IdsItensDeImobilizado)).ToList();
        }

        /// <summary>
        /// Null when no maintenance has the id.
        /// </summary>
        public ManutencaoDeAtivoFixoDTO ConsultaManutencao(int idManutencao)
        {
            return projeta(Db.GetTable<ManutencaoDeAtivoFixoDBView>().Where(m => m.Id == idManutencao)).FirstOrDefault();
        }

        public SinteseDasManutencoesDoAtivoFixoDTO ConsultaSintese(FiltroSinteseDasManutencoesDoAtivoFixoDTO filtro)
        {
            var sintese = new SinteseDasManutencoesDoAtivoFixoDTO();
            // Grouping runs in memory after ToList. Every row read here must have an item id,
            // because .Value is taken on it. Description, fleet code and category come from the
            // first row of each group.
            sintese.Itens = filtra(filtro?.DataInicial, filtro?.DataFinal, filtro?.IdAnoAgricola, filtro?.IdsItensDeImobilizado).ToList()
                .GroupBy(m => m.IdItemDeImobilizado.Value)
                .Select(g => new SinteseDasManutencoesDoAtivoFixoDTO.ItemDaSinteseDTO
                {
                    IdItemDeImobilizado = g.Key,
                    Descricao = g.First().Descricao,
                    CodigoDeFrota = g.First().CodigoDeFrota,
                    Categoria = g.First().Categoria,
                    NumeroDeManutencoes = g.Count(),
                    ValorTotal = g.Sum(m => m.ValorLiquido ?? 0m)
                })
                .OrderBy(i => i.Descricao).ToList();
            // The grand total adds the per-item totals, so it equals the sum of every filtered
            // row's net value.
            sintese.ValorTotal = sintese.Itens.Sum(i => i.ValorTotal);
            return sintese;
        }

        public CustosDeManutencaoAnaliticoDTO ListaCustosAnalitico(FiltroDeManutencoesDeAtivoFixoDTO filtro)
        {
            var custos = new CustosDeManutencaoAnaliticoDTO();
            // Groups by item and agricultural year, so one item spread over two years yields two
            // rows, and rows with a null year form their own group. Rows are then sorted by
            // description and by the formatted year of the first row in each group.
            custos.Itens = filtra(filtro?.DataInicial, filtro?.DataFinal, filtro?.IdAnoAgricola, filtro?.IdsItensDeImobilizado).ToList()
                .GroupBy(m => new { Item = m.IdItemDeImobilizado.Value, m.IdAnoAgricola })
                .Select(g => new CustosDeManutencaoAnaliticoDTO.ItemDTO
                {
                    IdItemDeImobilizado = g.Key.Item,
                    Descricao = g.First().Descricao,
                    CodigoDeFrota = g.First().CodigoDeFrota,
                    Categoria = g.First().Categoria,
                    IdAnoAgricola = g.Key.IdAnoAgricola,
                    AnoDeCompetencia = g.First().AnoFormatado,
                    NumeroDeManutencoes = g.Count(),
                    ValorTotal = g.Sum(m => m.ValorLiquido ?? 0m)
                })
                .OrderBy(i => i.Descricao).ThenBy(i => i.AnoDeCompetencia).ToList();
            custos.ValorTotal = custos.Itens.Sum(i => i.ValorTotal);
            return custos;
        }

        /// <summary>
        /// The readings taken at the item's maintenances and the item's resets, by date; on the
        /// same day a reset comes before the readings taken after it.
        /// </summary>
        public List<HistoricoDeHorimetroOdometroDTO> ListaHistoricoDeHorimetroOdometro(int idItemDeImobilizado)
        {
            // Only maintenances with a meter reading enter the history. The type of maintenance is
            // used as the description.
            var leituras = Db.GetTable<ManutencaoDeAtivoFixoEntity>()
                             .Where(m => m.IdItemDeImobilizado == idItemDeImobilizado && m.LeituraHorimetro != null)
                             .Select(m => new HistoricoDeHorimetroOdometroDTO { Data = m.Data, Leitura = m.LeituraHorimetro, Descricao = m.TipoDeManutencao })
                             .ToList();
            // Each reset becomes a reading of zero, flagged as Zeramento, on its reference date.
            var zeramentos = Db.GetTable<ZeramentoDeHorimetroOdometroEntity>()
                               .Where(z => z.IdItemDeImobilizado == idItemDeImobilizado)
                               .Select(z => new HistoricoDeHorimetroOdometroDTO { Data = z.DataDeReferencia, Leitura = 0m, Zeramento = true, Descricao = "ZERAMENTO" })
                               .ToList();
            // Sorting by !Zeramento puts resets first on the same date, since false sorts before
            // true. For example, a reset and a reading of 250 on the same day are listed as 0,
            // then 250.
            return zeramentos.Concat(leituras).OrderBy(h => h.Data).ThenBy(h => !h.Zeramento).ToList();
        }

        private IQueryable<ManutencaoDeAtivoFixoDBView> filtra(DateTime? dataInicial, DateTime? dataFinal, int? idAnoAgricola, List<int> idsItens)
        {
            var consulta = Db.GetTable<ManutencaoDeAtivoFixoDBView>().AsQueryable();
            // Only the date part of the start is used, so the whole first day is included.
            if (dataInicial != null)
                consulta = consulta.Where(m => m.Data >= dataInicial.Value.Date);
            // The end bound is exclusive and falls on the day after dataFinal, which covers any
            // time on that last day.
            if (dataFinal != null)
                consulta = consulta.Where(m => m.Data < dataFinal.Value.Date.AddDays(1));
            if (idAnoAgricola != null)
                consulta = consulta.Where(m => m.IdAnoAgricola == idAnoAgricola);
            // A null or empty list of ids applies no item filter.
            if (idsItens != null && idsItens.Count > 0)
                consulta = consulta.Where(m => idsItens.Contains(m.IdItemDeImobilizado.Value));
            return consulta;
        }

        private IQueryable<ManutencaoDeAtivoFixoDTO> projeta(IQueryable<ManutencaoDeAtivoFixoDBView> consulta)
        {
            // Ordering by Id after Data keeps rows from the same day in a fixed order. Because
            // Data.Value and IdItemDeImobilizado.Value are taken, every projected row must have
            // both columns set.
            return consulta.OrderBy(m => m.Data).ThenBy(m => m.Id).Select(m => new ManutencaoDeAtivoFixoDTO
            {
                Id = m.Id,
                IdItemDeImobilizado = m.IdItemDeImobilizado.Value,
                DescricaoDoItem = m.Descricao,
                CodigoDeFrota = m.CodigoDeFrota,
                Categoria = m.Categoria,
                Data = m.Data.Value,
                IdAnoAgricola = m.IdAnoAgricola,
                AnoFormatado = m.AnoFormatado,
                IdFazenda = m.IdFazenda,
                Fazenda = m.Fazenda,
                TipoDeManutencao = m.TipoDeManutencao,
                Especificacoes = m.Especificacoes,
                Especialidade = m.Especialidade,
                LeituraHorimetro = m.LeituraHorimetro,
                IdItemDeEstoque = m.IdItemDeEstoque,
                Quantidade = m.Quantidade,
                IdUnidadeDeMedida = m.IdUnidadeDeMedida,
                UnidadeDeMedida = m.AbreviaturaDaUnidadeDeMedida,
                ValorLiquido = m.ValorLiquido,
                IdFornecedor = m.IdFornecedor,
                NomeDoFornecedor = m.NomeDoFornecedor,
                Documento = m.Documento,
                NumeroDoDocumento = m.NumeroDoDocumento,
                NumeroOS = m.NumeroOS
            });
        }
    }
}
