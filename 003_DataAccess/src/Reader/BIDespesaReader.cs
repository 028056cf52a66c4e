using System.Collections.Generic;
using System.Linq;
using DataAccess.DBView;

namespace DataAccess.Reader
{
    public class BIDespesaReader : BasicReader
    {
        /// <summary>
        /// Every field expense in the view, by date.
        /// </summary>
        public List<BIDespesaDBView> ListaDespesas()
        {
            return Db.GetTable<BIDespesaDBView>().OrderBy(d => d.DataReferencia).ThenBy(d => d.IdLancamento).ToList();
        }
    }
}
