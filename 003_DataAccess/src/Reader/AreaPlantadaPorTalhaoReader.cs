/*
 * Reports the planted area of each plot by merging two queries in memory. One query takes the
 * plots of a year and farm. The other sums the season's field areas per plot into a dictionary.
 * The plot list keeps the database order by code, and each entry is given its area from the
 * dictionary.
 */
using System.Collections.Generic;
using System.Linq;
using DataTransfer.DTO;
using Domain.entity;
using static DataTransfer.DTO.AreaPlantadaPorTalhaoDTO;

namespace DataAccess.Reader
{
    public class AreaPlantadaPorTalhaoReader : BasicReader
    {
        /// <summary>
        /// The plots of the farm in the agricultural year, each with the sum of the areas of the
        /// season's fields planted on it (zero when none), by plot code.
        /// </summary>
        public AreaPlantadaPorTalhaoDTO Lista(int idAnoAgricola, string safra, int idFazenda)
        {
            // Only plots of this year and farm are listed; the season does not filter plots, only
            // the fields planted on them.
            var talhoes = (from talhao in Db.GetTable<Talhao>()
                           where talhao.IdAnoAgricola == idAnoAgricola && talhao.IdFazenda == idFazenda
                           orderby talhao.Codigo
                           select new TalhaoDTO()
                           {
                               AreaUtil = talhao.AreaUtil,
                               Codigo = talhao.Codigo,
                               Id = talhao.Id,
                               Nome = talhao.Nome
                           }).ToList();
            // The fields are fetched first and grouped in memory. Two fields of 40 and 25 on one
            // plot give 65 for that plot. Fields whose plot is not in the first list are never
            // looked up.
            var areasPlantadas = (from lavoura in Db.GetTable<Lavoura>()
                                  where lavoura.IdAnoAgricola == idAnoAgricola && lavoura.Safra == safra && lavoura.IdFazenda == idFazenda
                                  select new { lavoura.IdTalhao, lavoura.Area }).ToList()
                                  .GroupBy(l => l.IdTalhao)
                                  .ToDictionary(g => g.Key, g => g.Sum(l => l.Area));
            foreach (var talhao in talhoes)
            {
                decimal area;
                // A plot with no field in the season stays in the list with zero instead of being
                // dropped.
                talhao.AreaPlantada = areasPlantadas.TryGetValue(talhao.Id, out area) ? area : decimal.Zero;
            }
            return new AreaPlantadaPorTalhaoDTO() { IdAnoAgricola = idAnoAgricola, Safra = safra, IdFazenda = idFazenda, Talhoes = talhoes };
        }
    }
}
