using System;
using System.Data.Linq;
using System.Data.SqlClient;
using System.Linq;
using DataAccess.Context;
using Domain.entity;

namespace DataAccess.DAO
{
    /// <summary>
    /// Reads, saves and deletes single entities on the current unit of work, submitting at once.
    /// Failures of a save or delete are reported to the caller instead of thrown.
    /// </summary>
    public class GenericDAO<T> where T : BasicEntity, new()
    {
        /// <summary>
        /// Outcome of a save.
        /// </summary>
        public class Resultado
        {
            public bool HasErrors { get; set; }
        }

        private static Table<T> tabela
        {
            get
            {
                AppDataContext db = WorkingUnit.GetDb();
                if (db == null)
                    throw new InvalidOperationException("Unidade de trabalho não iniciada.");
                return db.GetTable<T>();
            }
        }

        /// <summary>
        /// The entity with the id, or a new one (Id 0) when there is none, so the same code edits
        /// an existing row or creates one. The lookup goes through Cast: a key lookup straight on
        /// the table is answered from LINQ to SQL's identity cache, which does not know the key
        /// as BasicEntity.Id and throws.
        /// </summary>
        public static T Get(int id)
        {
            return tabela.Cast<T>().FirstOrDefault(e => e.Id == id) ?? new T();
        }

        /// <summary>
        /// Inserts an entity with Id 0, or updates one; the generated Id is written back into the
        /// entity.
        /// </summary>
        public static Resultado Save(T entidade)
        {
            try
            {
                Table<T> t = tabela;
                if (t.GetOriginalEntityState(entidade) == null)
                {
                    if (entidade.Id == 0)
                        t.InsertOnSubmit(entidade);
                    else
                        t.Attach(entidade, true);
                }
                t.Context.SubmitChanges();
                return new Resultado { HasErrors = false };
            }
            catch (Exception e)
            {
                LoggerWriter.Write(string.Format("Falha ao salvar {0}: {1}", typeof(T).Name, e.Message));
                return new Resultado { HasErrors = true };
            }
        }

        public static bool Delete(T entidade)
        {
            string mensagem;
            return Delete(entidade, out mensagem);
        }

        /// <summary>
        /// Deletes the entity; on failure (for example a row still referenced) returns false with
        /// the database's message.
        /// </summary>
        public static bool Delete(T entidade, out string errorMessage)
        {
            Exception erro;
            bool excluiu = exclui(entidade, out erro);
            errorMessage = erro?.Message ?? "";
            return excluiu;
        }

        /// <summary>
        /// Deletes the entity; on failure returns false with the SQL Server error, when it was one.
        /// </summary>
        public static bool Delete(T entidade, out SqlException sqlException)
        {
            Exception erro;
            bool excluiu = exclui(entidade, out erro);
            sqlException = erro as SqlException;
            return excluiu;
        }

        private static bool exclui(T entidade, out Exception erro)
        {
            erro = null;
            Table<T> t = tabela;
            try
            {
                if (t.GetOriginalEntityState(entidade) == null)
                    t.Attach(entidade);
                t.DeleteOnSubmit(entidade);
                t.Context.SubmitChanges();
                return true;
            }
            catch (Exception e)
            {
                erro = e;
                return false;
            }
        }
    }
}
