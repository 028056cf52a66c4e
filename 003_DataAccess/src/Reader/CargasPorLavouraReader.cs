/*
 * Builds a harvest report for one crop and agricultural year. It joins the crop's fields to their
 * plot names, then groups the delivery slips of those fields per field to count loads and add up
 * destination net weight. Finally it works out yields in 60 kg bags per hectare, per field and for
 * the whole crop.
 */
using System;
using System.Linq;
using DataTransfer.DTO;
using Domain.entity;

namespace DataAccess.Reader
{
    /// <summary>
    /// The loads (delivery slips) harvested from the fields of a crop in an agricultural year.
    /// </summary>
    public class CargasPorLavouraReader : BasicReader
    {
        public const decimal PesoDaSaca = 60m;

        public CargasPorLavouraDTO ConsultaRelatorio(int idCultura, int idAnoAgricola)
        {
            var lavouras = (from lavoura in Db.GetTable<Lavoura>()
                            join talhao in Db.GetTable<Talhao>() on lavoura.IdTalhao equals talhao.Id
                            where lavoura.IdCultura == idCultura && lavoura.IdAnoAgricola == idAnoAgricola
                            orderby talhao.Nome, lavoura.Safra, lavoura.Id
                            select new CargasPorLavouraDTO.LavouraDTO
                            {
                                IdLavoura = lavoura.Id,
                                Safra = lavoura.Safra,
                                Talhao = talhao.Nome,
                                Area = lavoura.Area,
                                ProdutividadeEstimada = lavoura.Produtividade
                            }).ToList();

            var idsLavouras = lavouras.Select(l => l.IdLavoura).ToList();
            // Grouped in the query and keyed by field id; slips with no field are skipped, and
            // fields with no slip have no entry.
            var cargas = (from romaneio in Db.GetTable<Entity.RomaneioEntity>()
                          where romaneio.IdLavoura != null && idsLavouras.Contains(romaneio.IdLavoura.Value)
                          group romaneio by romaneio.IdLavoura.Value into porLavoura
                          select new { IdLavoura = porLavoura.Key, Numero = porLavoura.Count(), Peso = porLavoura.Sum(r => r.PesoLiquidoDestino) })
                         .ToDictionary(c => c.IdLavoura);

            foreach (var lavoura in lavouras)
            {
                // A field with no slip keeps the count and weight the DTO starts with.
                if (cargas.TryGetValue(lavoura.IdLavoura, out var carga))
                {
                    lavoura.NumeroDeCargas = carga.Numero;
                    lavoura.PesoLiquido = carga.Peso;
                }
                lavoura.SacasPorHectare = SacasPorHectare(lavoura.PesoLiquido, lavoura.Area);
            }

            var relatorio = new CargasPorLavouraDTO
            {
                IdCultura = idCultura,
                IdAnoAgricola = idAnoAgricola,
                Lavouras = lavouras,
                NumeroDeCargas = lavouras.Sum(l => l.NumeroDeCargas),
                Area = lavouras.Sum(l => l.Area),
                PesoLiquido = lavouras.Sum(l => l.PesoLiquido)
            };
            // The total yield comes from summed weight over summed area, not from an average of
            // fields: 36,000 kg on 10 ha and 36,000 kg on 30 ha give 60 and 20 bags/ha, but 30
            // overall.
            relatorio.SacasPorHectare = SacasPorHectare(relatorio.PesoLiquido, relatorio.Area);
            return relatorio;
        }

        /// <summary>
        /// Bags of 60 kg per hectare, to two places; zero for a field without area.
        /// </summary>
        private static decimal SacasPorHectare(decimal pesoLiquido, decimal area)
        {
            // Example: 120,000 kg on 25 ha is 2,000 bags, or 80.00 per hectare.
            return area == 0 ? 0 : Math.Round(pesoLiquido / PesoDaSaca / area, 2);
        }
    }
}
