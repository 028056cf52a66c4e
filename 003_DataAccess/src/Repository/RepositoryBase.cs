using System;
using System.Collections.Generic;
using System.Reflection;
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
        /// Keys for the tables whose Id the database does not generate, shared by the unit of work.
        /// </summary>
        protected IdProvider IdProvider
        {
            get
            {
                return Db.IdProvider;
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
    
        /// <summary>
        /// Sets to null every public string property that holds only an empty or blank text, so
        /// that a blank value and a missing one are the same key when the items are grouped.
        /// </summary>
        protected void LimpaStringsVazias<T>(IEnumerable<T> itens)
        {
            if (itens == null)
                return;
            PropertyInfo[] propriedades = typeof(T).GetProperties(BindingFlags.Public | BindingFlags.Instance);
            foreach (T item in itens)
            {
                if (item == null)
                    continue;
                foreach (PropertyInfo propriedade in propriedades)
                {
                    if (propriedade.PropertyType != typeof(string) || !propriedade.CanRead || !propriedade.CanWrite || propriedade.GetIndexParameters().Length > 0)
                        continue;
                    string valor = (string)propriedade.GetValue(item, null);
                    if (valor != null && valor.Trim().Length == 0)
                        propriedade.SetValue(item, null, null);
                }
            }
        }
    }
}
