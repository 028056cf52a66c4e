using System;
using System.Data;
using Domain.dto;

namespace DataAccess.Context
{
    /// <summary>
    /// The unit of work of the current thread: one AppDataContext shared by every repository and
    /// reader the thread uses between Init and FinalizeWork. WCF calls and timers run at the same
    /// time, each on its own thread and so with its own unit.
    /// </summary>
    public static class WorkingUnit
    {
        [ThreadStatic]
        private static AppDataContext db;

        [ThreadStatic]
        private static string databaseName;

        /// <summary>
        /// The database of the current unit, or null when none is open.
        /// </summary>
        public static string DatabaseName
        {
            get
            {
                return databaseName;
            }
        }

        /// <summary>
        /// Opens the unit on the session's database, attributing its changes to the session's
        /// user. An unknown session throws.
        /// </summary>
        public static void Init(string sessionId)
        {
            Session session = SessionController.GetSession(sessionId);
            if (session == null)
                throw new Exception("Sessão inválida!");
            abre(session.NomeDoBancoDeDados);
            db.IdUsuario = session.Usuario != null ? session.Usuario.Id : 0;
        }

        /// <summary>
        /// Opens the unit on the given database, with no session (token endpoints and scheduled
        /// jobs).
        /// </summary>
        public static void InitWithoutSession(string databaseName)
        {
            abre(databaseName);
        }

        private static void abre(string nome)
        {
            FinalizeWork();
            db = new AppDataContext(nome);
            databaseName = nome;
        }

        public static AppDataContext GetDb()
        {
            return db;
        }

        /// <summary>
        /// Opens a transaction on the unit's connection; every SubmitChanges up to the commit or
        /// rollback runs inside it.
        /// </summary>
        public static void StartTransaction()
        {
            if (db == null)
                throw new InvalidOperationException("Unidade de trabalho não iniciada.");
            if (db.Transaction != null && db.Transaction.Connection != null)
                throw new InvalidOperationException("Já existe uma transação aberta nesta unidade de trabalho.");
            if (db.Connection.State != ConnectionState.Open)
                db.Connection.Open();
            db.Transaction = db.Connection.BeginTransaction(IsolationLevel.ReadUncommitted);
        }

        /// <summary>
        /// Commits the open transaction. The unit stays usable (its connection and database name
        /// remain readable) until FinalizeWork. Without a transaction each SubmitChanges has
        /// already been committed on its own, so there is nothing to do.
        /// </summary>
        public static void CommitTransaction()
        {
            if (db == null || db.Transaction == null)
                return;
            if (db.Transaction.Connection != null)
                db.Transaction.Commit();
            db.Transaction.Dispose();
            db.Transaction = null;
        }

        /// <summary>
        /// Undoes the open transaction. Harmless when there is none: never started, already
        /// committed, or the unit already finalized.
        /// </summary>
        public static void RollbackTransaction()
        {
            if (db == null || db.Transaction == null)
                return;
            try
            {
                if (db.Transaction.Connection != null)
                    db.Transaction.Rollback();
                db.Transaction.Dispose();
            }
            catch (Exception e)
            {
                // Callers roll back inside their catch; a failure here must not hide the error
                // that brought them there.
                LoggerWriter.Write("Falha ao desfazer a transação: " + e.Message);
            }
            db.Transaction = null;
        }

        /// <summary>
        /// Ends the unit: a transaction still open is rolled back, and the context and its
        /// connection are released. Never throws, so it can run in every finally, also when Init
        /// failed or the unit was already finalized.
        /// </summary>
        public static void FinalizeWork()
        {
            AppDataContext atual = db;
            db = null;
            databaseName = null;
            if (atual == null)
                return;
            try
            {
                if (atual.Transaction != null)
                {
                    if (atual.Transaction.Connection != null)
                        atual.Transaction.Rollback();
                    atual.Transaction.Dispose();
                }
            }
            catch (Exception e)
            {
                LoggerWriter.Write("Falha ao desfazer a transação pendente: " + e.Message);
            }
            try
            {
                var conexao = atual.Connection;
                atual.Dispose();
                conexao.Dispose();
            }
            catch (Exception e)
            {
                LoggerWriter.Write("Falha ao encerrar a unidade de trabalho: " + e.Message);
            }
        }
    }
}
