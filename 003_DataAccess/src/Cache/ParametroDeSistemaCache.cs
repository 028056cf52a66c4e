using System;
using System.Collections.Generic;

namespace DataAccess.Cache
{
    /// <summary>
    /// The values of the system parameters of one database, by name. Built once and only read
    /// afterwards; saving a parameter does not change it (the callers drop the cache after commit).
    /// </summary>
    public class ParametroDeSistemaCache
    {
        public ParametroDeSistemaCache(IEnumerable<KeyValuePair<string, string>> valores)
        {
            ValoresPorNome = new Dictionary<string, string>(StringComparer.Ordinal);
            foreach (KeyValuePair<string, string> valor in valores)
                ValoresPorNome[valor.Key] = valor.Value;
        }

        public Dictionary<string, string> ValoresPorNome { get; private set; }
    }
}
