/*
 * Loads every row of CustoAgricolaPorEtapaDBView through the shared Db context, unfiltered and
 * unordered, as one in-memory list.
 */
using DataAccess.Context;
using DataAccess.DBView;
using DataTransfer.DTO;
using System.Collections.Generic;
using System.Linq;

namespace DataAccess.Reader
{
    public class BICustosAgricolasPorEtapaReader : BasicReader
    {
        public List<CustoAgricolaPorEtapaDBView> ListaCustos()
        {
            var custos = from custo in Db.GetTable<CustoAgricolaPorEtapaDBView>()
                         select custo;
            return custos.ToList();
        }
    }
}
