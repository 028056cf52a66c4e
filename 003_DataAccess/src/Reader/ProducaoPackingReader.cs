/*
 * Returns every row of a packing production database view, with no filter, sorted by year,
 * harvest, farm name and earliest harvest date.
 */
using DataAccess.Context;
using DataAccess.DBView;
using DataAccess.Queries;
using DataTransfer.DTO;
using DataTransfer.Helpers;
using Domain.DataTransfer.DTO;
using Domain.entity;
using Domain.Helpers;
using Domain.interfaces;
using Infra.Helpers;
using System.Collections.Generic;
using System.Data.Linq;
using System.Linq;

namespace DataAccess.Reader
{
    public class ProducaoPackingReader : BasicReader
    {

        #region Métodos

        public List<ProducaoPackingDBView> ListaProducaoPacking()
        {
            // The four sort keys are part of the query, applied before ToList. Rows that tie on
            // all of them have no defined relative order.
            var lista = Db.GetTable<ProducaoPackingDBView>()
                .OrderBy(producao => producao.Ano)
                .ThenBy(producao => producao.Safra)
                .ThenBy(producao => producao.NomeDaFazenda)
                .ThenBy(producao => producao.MenorDataDeColheita)
                .ToList();

            return lista;
        }

        #endregion
    }
}
