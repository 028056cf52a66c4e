/*
 * Reads packer targets from QueryMetas, either for a date range or for one id. Each target's
 * MetaGeralKg is then filled with the kilograms of the packing production target whose period
 * covers that target's day.
 */
using System;
using System.Collections.Generic;
using Domain;
using DataTransfer;
using DataTransfer.DTO;
using System.Linq;

namespace DataAccess.Reader
{
    public partial class MetaDeEmbaladeiraReader : BasicReader
    {
        public List<MetaDeEmbaladeiraDTO> ListaMetas(DateTime dataInicial, DateTime dataFinal)
        {
            // Both bounds are midnight of their day. A DataDeReferencia with a time later than
            // midnight on the final day therefore falls outside the range.
            var metas = QueryMetas
                .Where(meta => meta.DataDeReferencia >= dataInicial.Date && meta.DataDeReferencia <= dataFinal.Date)
                .OrderBy(meta => meta.DataDeReferencia)
                .ThenBy(meta => meta.NomeDaEmbaladeira)
                .ToList() ;
            // The DTOs are changed in place, so this call must come after ToList.
            completaMetasGerais(metas , dataInicial.Date , dataFinal.Date);
            return metas ;
        }

        public MetaDeEmbaladeiraDTO ConsultaMeta(int idMeta)
        {
            var meta = QueryMetas.FirstOrDefault(m => m.Id == idMeta) ;
            if (meta != null)
            {
                // A single target is completed as a one-element list whose range is its own day.
                completaMetasGerais(new List<MetaDeEmbaladeiraDTO>() { meta } , meta.DataDeReferencia.Date , meta.DataDeReferencia.Date) ;
            }
            return meta ;
        }

        /// <summary>
        /// Loads every production target overlapping the range in one query, then sets each DTO's
        /// MetaGeralKg from the target that covers its day. An empty list returns at once without
        /// querying.
        /// </summary>
        private void completaMetasGerais(List<MetaDeEmbaladeiraDTO> metas , DateTime dataInicial , DateTime dataFinal)
        {
            if (!metas.Any())
            {
                return ;
            }
            // A period overlaps the range when it starts no later than the range's end and ends no
            // earlier than its start.
            var consultaMetas = Db.GetTable<DataAccess.Entity.MetaDeProducaoPackingEntity>()
                .Where(m => m.DataInicial <= dataFinal && m.DataFinal >= dataInicial) ;
            var metasGerais = consultaMetas
                .Select(m => new { m.DataInicial , m.DataFinal , m.ProducaoKg })
                .ToList() ;
            foreach (var meta in metas)
            {
                var data = meta.DataDeReferencia.Date ;
                // When several periods cover the day, the first one in the loaded list wins, and
                // that list has no set order. When none covers the day, MetaGeralKg is set to
                // null.
                var metaEsteDia = metasGerais.FirstOrDefault(m => m.DataInicial.Date <= data && m.DataFinal.Date >= data) ;
                meta.MetaGeralKg = metaEsteDia?.ProducaoKg ;
            }
        }
    }
}
