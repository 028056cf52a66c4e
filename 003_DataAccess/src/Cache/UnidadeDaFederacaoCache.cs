using System.Collections.Generic;
using System.Linq;
using Domain.Financeiro;

namespace DataAccess.Cache
{
    /// <summary>
    /// The federative units of one database, by id. Built once and only read afterwards.
    /// </summary>
    public class UnidadeDaFederacaoCache
    {
        public UnidadeDaFederacaoCache(List<UnidadeDaFederacaoBO> unidades)
        {
            UnidadesPorId = unidades.ToDictionary(u => u.Id);
        }

        public Dictionary<int, UnidadeDaFederacaoBO> UnidadesPorId { get; private set; }
    }
}
