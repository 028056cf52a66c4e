using System;
using DataAccess.Context;

namespace DataAccess.Reader
{
    /// <summary>
    /// Base of the readers: the context of the current thread's unit of work.
    /// </summary>
    public abstract class BasicReader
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
    }
}
