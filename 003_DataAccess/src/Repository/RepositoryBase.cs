using System;
using DataAccess.Context;

namespace DataAccess.Repository
{
    /// <summary>
    /// Base of the repositories: the context of the current thread's unit of work.
    /// </summary>
    public abstract class RepositoryBase
    {
        protected AppDataContext Db
        {
            get
            {
                AppDataContext db = WorkingUnit.GetDb();
                if (db == null)
                    throw new InvalidOperationException("Unidade de trabalho não iniciada.");
                return db;
            }
        }

        /// <summary>
        /// Copies the row version of the business object into the array of the tracked entity.
        /// LINQ to SQL's original values share that array, so the update is checked against the
        /// version the business object was loaded with. A new entity (no version yet) or a
        /// business object without one is left as is.
        /// </summary>
        protected void Copia(byte[] origem, byte[] destino)
        {
            if (origem == null || destino == null)
                return;
            if (origem.Length != destino.Length)
                throw new ArgumentException("Versões de registro de tamanhos diferentes.");
            Array.Copy(origem, destino, origem.Length);
        }
    }
}
