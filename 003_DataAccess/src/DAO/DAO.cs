using System;
using System.Collections.Generic;
using System.Data.Linq;
using DataAccess.Context;
using Domain.entity;

namespace DataAccess.DAO
{
    /// <summary>
    /// Base of the DAOs of the legacy mapped classes: the context of the current unit of work and
    /// saves and deletes that submit at once and throw on failure.
    /// </summary>
    public class DAO<T> where T : BasicEntity
    {
        protected DataContext db;

        public DAO()
        {
            db = contexto;
        }

        private static AppDataContext contexto
        {
            get
            {
                AppDataContext atual = WorkingUnit.GetDb();
                if (atual == null)
                    throw new InvalidOperationException("Unidade de trabalho não iniciada.");
                return atual;
            }
        }

        /// <summary>
        /// Inserts an entity with Id 0 or updates one, and returns it with the values the database
        /// set (generated Id, row version).
        /// </summary>
        public static T Save(T entidade)
        {
            enfileira(contexto.GetTable<T>(), entidade);
            contexto.SubmitChanges();
            return entidade;
        }

        public static List<T> Save(List<T> entidades)
        {
            Table<T> tabela = contexto.GetTable<T>();
            foreach (T entidade in entidades)
                enfileira(tabela, entidade);
            contexto.SubmitChanges();
            return entidades;
        }

        public static void Delete(IEnumerable<T> entidades)
        {
            Table<T> tabela = contexto.GetTable<T>();
            foreach (T entidade in entidades)
            {
                if (tabela.GetOriginalEntityState(entidade) == null)
                    tabela.Attach(entidade);
                tabela.DeleteOnSubmit(entidade);
            }
            contexto.SubmitChanges();
        }

        private static void enfileira(Table<T> tabela, T entidade)
        {
            if (tabela.GetOriginalEntityState(entidade) != null)
                return;
            if (entidade.Id == 0)
                tabela.InsertOnSubmit(entidade);
            else
                tabela.Attach(entidade, true);
        }
    }
}
