using DataAccess.Entity;
using DataAccess.Repository;
using DataTransfer.DTO;
using System.Linq;

namespace DataAccess.Reader
{
    /// <summary>
    /// The packers' production per day and the prize it earns.
    /// </summary>
    public class ProducaoEPremioDasEmbaladeirasReader : BasicReader
    {
        /// <summary>
        /// One row per packer and day with boxes scanned on pallets of the packing house's orders
        /// in the period: boxes, kg (each box weighs its pallet's sheet net weight), the packer's
        /// target of that day (0 without one) and the prize: kg times the prize per kg of the band
        /// of the day's policy (its bands fitted to the target) that holds the kg; no policy or no
        /// band, no prize. By day, then packer name.
        /// </summary>
        public ProducaoEPremioDasEmbaladeirasDTO ListaProducao(FiltroDaProducaoEPremioDasEmbaladeirasDTO filtro)
        {
            var inicio = filtro.DataInicial.Date;
            var fim = filtro.DataFinal.Date.AddDays(1);
            var caixas = (from caixa in Db.GetTable<CaixaPackingEntity>()
                          join pallet in Db.GetTable<PalletDaProducaoPackingEntity>() on caixa.IdPalletDaProducao equals pallet.Id
                          join ordem in Db.GetTable<OrdemDeProducaoPackingEntity>() on pallet.IdOrdemDeProducao equals ordem.Id
                          join ficha in Db.GetTable<FichaTecnicaPackingEntity>() on pallet.IdFichaTecnica equals ficha.Id
                          join embaladeira in Db.GetTable<EmbaladeiraEntity>() on caixa.IdEmbaladeira equals embaladeira.Id
                          where ordem.IdPackingHouse == filtro.IdPackingHouse && caixa.DataEHoraDaBipagem >= inicio && caixa.DataEHoraDaBipagem < fim
                          select new { IdEmbaladeira = embaladeira.Id, embaladeira.Nome, caixa.DataEHoraDaBipagem, ficha.PesoLiquido })
                         .ToList();
            var metas = Db.GetTable<MetaDeEmbaladeiraEntity>()
                .Where(m => m.DataDeReferencia >= inicio && m.DataDeReferencia < fim)
                .ToList();
            var politicas = new PoliticaDePremiacaoEmbaladeirasRepository().ListaPoliticas();
            var itens = caixas
                .GroupBy(c => new { c.IdEmbaladeira, c.Nome, Data = c.DataEHoraDaBipagem.Date })
                .Select(g =>
                {
                    var kg = g.Sum(c => c.PesoLiquido);
                    var metaKg = metas.Where(m => m.IdEmbaladeira == g.Key.IdEmbaladeira && m.DataDeReferencia.Date == g.Key.Data).Sum(m => m.ProducaoKg);
                    var politica = politicas.FirstOrDefault(p => p.DataInicial.Date <= g.Key.Data && p.DataFinal.Date >= g.Key.Data);
                    var faixa = politica?.FaixasParaAMeta(metaKg).FirstOrDefault(f => f.ProducaoInicialKg <= kg && kg <= f.ProducaoFinalKg);
                    return new ProducaoEPremioDasEmbaladeirasDTO.ItemDTO
                    {
                        IdEmbaladeira = g.Key.IdEmbaladeira,
                        NomeDaEmbaladeira = g.Key.Nome,
                        Data = g.Key.Data,
                        ProducaoCaixas = g.Count(),
                        ProducaoKg = kg,
                        MetaKg = metaKg,
                        Premio = faixa == null ? 0 : decimal.Round(kg * faixa.ValorPremioPorKg, 2)
                    };
                })
                .OrderBy(i => i.Data)
                .ThenBy(i => i.NomeDaEmbaladeira)
                .ToList();
            return new ProducaoEPremioDasEmbaladeirasDTO { Itens = itens };
        }
    }
}
