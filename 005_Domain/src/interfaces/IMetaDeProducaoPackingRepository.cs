/*
 * Handles packing production targets. They are read singly, by ids or all at once, and saved and
 * deleted singly or in batches. Two overlap queries take a target id and a date range.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Domain.Packing;

namespace Domain.interfaces
{
    public interface IMetaDeProducaoPackingRepository
    {
        IQueryable<MetaDeProducaoPackingBO> QueryMetaDeProducaoPacking { get; }

        List<MetaDeProducaoPackingBO> ListaMetas();

        List<MetaDeProducaoPackingBO> ListaMetas(IEnumerable<int> idsMetas);

        MetaDeProducaoPackingBO ConsultaMeta(int idMeta);

        /// <summary>
        /// Returns only a bool. ListaSobrepostas takes the same three arguments and returns the
        /// overlapping targets themselves.
        /// </summary>
        bool ExisteSobreposicao(int idMeta, DateTime dataInicial, DateTime dataFinal);

        List<MetaDeProducaoPackingBO> ListaSobrepostas(int idMeta, DateTime dataInicial, DateTime dataFinal);

        void SalvaMeta(MetaDeProducaoPackingBO meta);

        void SalvaMetas(IEnumerable<MetaDeProducaoPackingBO> metas);

        void ExcluiMeta(int idMeta);

        void ExcluiMetas(IEnumerable<int> idsMetas);
    }
}
