/*
 * Returns every row of the service sheet summary database view, sorted by year, company id and
 * client.
 */
using DataAccess.Context;
using DataAccess.DBView;
using Domain.entity;
using Domain.interfaces;
using System.Collections.Generic;
using System.Data.Linq;
using System.Linq;
using System.Linq.Expressions;

namespace DataAccess.Reader
{
    public class SumarioFolhasDeServicosReader : BasicReader
    {
        public List<SumarioFolhasDeServicosDBView> ListaSumarioFolhasDeServicos()
        {
            // No filter is applied. The sort runs in the query, and rows that tie on all three
            // keys keep no defined order.
            var lista = Db.GetTable<SumarioFolhasDeServicosDBView>()
                .OrderBy(sumario => sumario.Ano)
                .ThenBy(sumario => sumario.IdEmpresa)
                .ThenBy(sumario => sumario.Cliente)
                .ToList();

            return lista;
        }
    }
}
