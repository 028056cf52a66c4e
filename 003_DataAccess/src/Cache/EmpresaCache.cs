using System.Collections.Concurrent;
using System.Collections.Generic;

namespace DataAccess.Cache
{
    /// <summary>
    /// The ids of the companies each user may access, by user id, filled as the users are asked
    /// for. Saving a user's company permissions drops it (CacheContext.Empresas = null).
    /// </summary>
    public class EmpresaCache
    {
        public ConcurrentDictionary<int, List<int>> IdsDasEmpresasPermitidasPorUsuario { get; } = new ConcurrentDictionary<int, List<int>>();
    }
}
