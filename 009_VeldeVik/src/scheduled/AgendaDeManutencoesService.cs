/*
 * Generates upcoming maintenance entries on a timer in every database named by the context
 * parameters, each in its own unit of work and transaction. Before saving, each run reads the
 * highest existing id and later uses it to split the saved ids into inclusion and alteration
 * records. A failure in one database rolls back and logs, and the loop goes on to the next one.
 */
using Domain.Frota;
using System;
using System.Linq;
using DataAccess.Context;
using BusinessObjects.service;
using System.Threading;

namespace VeldeVik.scheduled
{
    public class AgendaDeManutencoesService
    {
        public static Timer Timer { get; private set; }

        public static void Inicializa(TimeSpan dueTime, TimeSpan period)
        {
            // Later calls have no effect, even with different times. The static property keeps the
            // timer referenced, so it is not garbage-collected.
            if (Timer != null) return;
            Timer = new Timer(execute, null, dueTime, period);
        }

        static void execute(object stateInfo)
        {
            var persistanceNames = new ContextParametersService().Read().DatabaseNames;

            foreach (var name in persistanceNames)
            {
                try
                {
                    WorkingUnit.InitWithoutSession(name);
                    WorkingUnit.StartTransaction();

                    var repo = new Repositorio();
                    // Read before saving, so ids above it are new rows and the rest are rows
                    // already stored.
                    var ultimoId = repo.ManutencoesAgendadas.ConsultaUltimoId();

                    var manutencoes = new Domain.Frota.AgendaDeManutencoesService(repo).GeraProximasManutencoes();
                    if (manutencoes.Any())
                    {
                        repo.ManutencoesAgendadas.SalvaManutencoes(manutencoes);
                        repo.SubmitChanges();
                    }

                    if (manutencoes.Any())
                    {
                        // The ids are read after SubmitChanges. Example: ultimoId 40 and ids 38
                        // and 41 log 41 as INCLUSÃO and 38 as ALTERAÇÃO.
                        var ids = manutencoes.Select(m => m.Id).ToList();

                        var novosIds = ids.Where(i => i > ultimoId);

                        if (novosIds.Any())
                        {
                            new TransacaoRealizadaService().Salva("AGENDA DE MANUTENÇÕES", "INCLUSÃO", novosIds);
                        }

                        var idsAlterados = ids.Where(i => i <= ultimoId);

                        if (idsAlterados.Any())
                        {
                            new TransacaoRealizadaService().Salva("AGENDA DE MANUTENÇÕES", "ALTERAÇÃO", idsAlterados);
                        }
                    }

                    // The transaction log is written inside the same transaction, so it is
                    // committed or rolled back with the maintenances.
                    WorkingUnit.CommitTransaction();
                }
                catch (Exception ex)
                {
                    WorkingUnit.RollbackTransaction();
                    LoggerWriter.Write($"Falha no agendamento de manutenções - {ex.Message}");
                }
                finally
                {
                    // Runs after both commit and rollback, so the next database starts with a
                    // fresh unit of work.
                    WorkingUnit.FinalizeWork();
                }
            }
            
        }
    }
}
