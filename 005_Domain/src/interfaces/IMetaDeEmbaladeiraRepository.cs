/*
 * Handles packer targets: an IQueryable for composed queries, plus batch save and delete. Targets
 * can be listed by target ids, or by packer ids within a date range.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Domain.Packing;

namespace Domain.interfaces
{
    public interface IMetaDeEmbaladeiraRepository
    {
        IQueryable<MetaDeEmbaladeiraBO> QueryMetasDeEmbaladeiras { get; }

        List<MetaDeEmbaladeiraBO> ListaMetas(IEnumerable<int> idsMetas);

        List<MetaDeEmbaladeiraBO> ListaMetas(IEnumerable<int> idsEmbaladeiras, DateTime dataInicial, DateTime dataFinal);

        void SalvaMetas(IEnumerable<MetaDeEmbaladeiraBO> metas);

        void ExcluiMetas(IEnumerable<int> idsMetas);
    }
}
