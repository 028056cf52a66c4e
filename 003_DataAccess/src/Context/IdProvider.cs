using System;
using System.Collections.Generic;
using System.Linq;
using Domain.entity;

namespace DataAccess.Context
{
    /// <summary>
    /// Keys for the tables whose Id the database does not generate (IsDbGenerated = false). One
    /// provider per unit of work: the next key of a table is one more than the highest of the
    /// table's rows, the rows queued for insert and the keys already handed out in this unit, so
    /// several new rows of one table get distinct keys before a single submit.
    /// </summary>
    public class IdProvider
    {
        private readonly AppDataContext db;
        private readonly Dictionary<Type, int> ultimos = new Dictionary<Type, int>();

        public IdProvider(AppDataContext db)
        {
            this.db = db;
        }

        public int NextId<TEntity>() where TEntity : BasicEntity
        {
            int maior = db.GetTable<TEntity>().Max(e => (int?)e.Id) ?? 0;
            foreach (TEntity pendente in db.GetChangeSet().Inserts.OfType<TEntity>())
                maior = Math.Max(maior, pendente.Id);
            int ultimo;
            if (ultimos.TryGetValue(typeof(TEntity), out ultimo))
                maior = Math.Max(maior, ultimo);
            ultimos[typeof(TEntity)] = maior + 1;
            return maior + 1;
        }
    }
}
