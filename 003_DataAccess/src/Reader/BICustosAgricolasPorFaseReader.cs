/*
 * Reads the whole per-phase cost view into a list, with no filter and no ordering.
 */
using DataAccess.DBView;
using System.Collections.Generic;
using System.Linq;

namespace DataAccess.Reader
{
    public class BICustosAgricolasPorFaseReader : BasicReader
    {
        /// Obtém a lista de custos agrícolas por fase
        public List<CustoAgricolaPorFaseDBView> ListaCustos()
        {
            // ToList runs the query at once and holds every row in memory.
            return Db.GetTable<CustoAgricolaPorFaseDBView>()
                .Select(custo => custo)
                .ToList();
        }

    }
}
