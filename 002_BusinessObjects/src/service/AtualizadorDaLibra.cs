/*
 * Copies the latest pound sterling rate from ValorDeMoedaClient into each configured database that
 * works in foreign currencies. Two static fields shared by all instances gate a run: one makes a
 * call return while another is under way, the other makes calls return once a rate dated today or
 * later has been stored without failures. Each database gets its own unit of work and transaction.
 * It may be skipped by several checks; otherwise the rate is saved,
 * AtualizadorDeValoresEmMoedaEstrangeira runs with it, and the work is committed. A failing
 * database is rolled back and logged, and the loop moves on.
 */
using BCBClient;
using DataAccess.Context;
using DataAccess.Reader;
using DataAccess.Repository;
using DataTransfer.DTO;
using Domain.Financeiro;
using System;
using System.Linq;

namespace BusinessObjects.service
{
    public class AtualizadorDaLibra
    {
        /// <summary>
        /// Static, so shared by every instance; set while a run is in progress so that overlapping
        /// calls return at once.
        /// </summary>
        static bool emExecucao = false;
        /// <summary>
        /// Date of the bank rate last stored with no database failing; null until the first such
        /// run.
        /// </summary>
        static DateTime? dataDaUltimaAtualizacao = null;

        public void Executa(Object stateInfo)
        {
            // True only in the call that set emExecucao, so finally clears the flag only there and
            // not in a call that returned because another run was active.
            bool adquirido = false;
            try
            {
                if (dataDaUltimaAtualizacao != null && dataDaUltimaAtualizacao >= DateTime.Today)
                    return;

                if (emExecucao)
                    return;

                emExecucao = true;
                adquirido = true;

                var client = new ValorDeMoedaClient();
                // One rate is fetched per run and reused for every database; a null answer ends
                // the run with dataDaUltimaAtualizacao unchanged, so the next call tries again.
                BCBClient.ValorDeMoedaDTO valor = client.UltimaCotacaoLibraEsterlina();
                if (valor == null)
                    return;

                bool falhou = false;
                foreach (var databaseName in DataAccess.Context.AppDataContext.Parameters.DatabaseNames)
                {
                    try
                    {
                        // Every skip path below calls FinalizeWork before continue, so the unit of
                        // work is closed before the next database is initialised.
                        DataAccess.Context.WorkingUnit.InitWithoutSession(databaseName);
                        DataAccess.Context.WorkingUnit.StartTransaction();
                        var db = DataAccess.Context.WorkingUnit.GetDb();

                        if (!new ParametroDeSistemaRepository().ValorDeParametroAsBool("OPERA_EM_MOEDAS_ESTRANGEIRAS"))
                        {
                            DataAccess.Context.WorkingUnit.FinalizeWork();
                            continue;
                        }

                        // Names are trimmed and upper-cased before comparing, so " Libras "
                        // matches; the first match is used and a database with none is skipped.
                        MoedaDTO libra = new MoedaReader()
                                                            .ListaMoedas()
                                                            .Where(m => m.Nome.Trim().ToUpper() == "LIBRA" || m.Nome.Trim().ToUpper() == "LIBRAS")
                                                            .FirstOrDefault();
                        if (libra == null)
                        {
                            DataAccess.Context.WorkingUnit.FinalizeWork();
                            continue;
                        }

                        // Skips when the stored value is dated today, or has the same date as the
                        // bank rate, e.g. the previous business day's rate already saved by an
                        // earlier run.
                        var ultimoValor = new ValorDeMoedaReader().ConsultaValor(libra.Id, DateTime.Today);
                        if (ultimoValor != null && ultimoValor.Data == DateTime.Today)
                        {
                            DataAccess.Context.WorkingUnit.FinalizeWork();
                            continue;
                        }

                        if (ultimoValor != null && ultimoValor.Data == valor.Data)
                        {
                            DataAccess.Context.WorkingUnit.FinalizeWork();
                            continue;
                        }

                        // The time part of the bank date is dropped before saving.
                        var valorDeMoeda = new DataTransfer.DTO.ValorDeMoedaDTO()
                        {
                            Data = valor.Data.Date,
                            IdMoeda = libra.Id,
                            ValorCompra = valor.ValorCompra,
                            ValorVenda = valor.ValorVenda
                        };

                        var bo = new ValorDeMoedaBO();
                        bo.Atualiza(valorDeMoeda);

                        new ValorDeMoedaRepository().SalvaValor(bo);

                        new AtualizadorDeValoresEmMoedaEstrangeira().Atualiza(valorDeMoeda);

                        // The commit comes before FinalizeWork and the log line, so a database is
                        // logged only after its work is committed.
                        db.Transaction.Commit();

                        DataAccess.Context.WorkingUnit.FinalizeWork();

                        DataAccess.Context.LoggerWriter.Write(string.Format("{0} - Atualização da cotação da libra de {1:dd/MM/yyyy}", databaseName, valorDeMoeda.Data));
                    }
                    catch (Exception ex)
                    {
                        // Rolls back only this database's work; falhou keeps
                        // dataDaUltimaAtualizacao from advancing.
                        DataAccess.Context.WorkingUnit.RollbackTransaction();
                        DataAccess.Context.LoggerWriter.Write("Falha na atualização de cotação de moeda - " + ex.Message);
                        falhou = true;
                    }
                }

                // Set from the rate's own date, not today: if the bank's latest rate is older than
                // today, later calls run again. Not set when a database failed, so it is retried.
                if (!falhou)
                    dataDaUltimaAtualizacao = valor.Data.Date;

            }
            catch (Exception ex)
            {
                // Catches failures outside the per-database try, such as the bank call; the
                // rollback's own exception is swallowed so this catch cannot throw.
                DataAccess.Context.LoggerWriter.Write("Falha na atualização de cotação de moeda - " + ex.Message);
                try
                {

                    DataAccess.Context.WorkingUnit.RollbackTransaction();
                }
                catch { 
                }
            }
            finally
            {
                // Runs on every exit, including the early returns after the flag was set.
                if (adquirido)
                    emExecucao = false;
            }
        }
    }
}
