/*
 * Maps process rows and their event rows to ProcessoBO objects and back, using LINQ queries on Db
 * tables. Reads load the process first, then attach its events by process id. Saves choose insert
 * or update by whether TimeStamp is null, copy fields onto the entity and subscribe the business
 * object's EntityChanged to the entity's PropertyChanged. Inserts, updates and deletes are only
 * queued on the context, through InsertOnSubmit, DeleteOnSubmit or edits to tracked entities, so
 * nothing reaches the database until the context's changes are submitted.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Domain;
using Domain.interfaces;
using Domain.Administracao;
using DataAccess.Mapping;
using DataAccess.Entity;

namespace DataAccess.Repository
{
    /// <summary>
    /// Persistência de objetos do tipo Processo
    /// </summary>
    public class ProcessoRepository : RepositoryBase, IProcessoRepository
    {
        /// <summary>
        /// The projection stays an IQueryable, so filters that callers add are translated into the
        /// database query rather than run in memory.
        /// </summary>
        public IQueryable<ProcessoBO> QueryProcessos
        {
            get
            {
                return Db.GetTable<ProcessoEntity>().Select(processo => new ProcessoBO()
                {
                    DadosOriginais = processo.DadosOriginais,
                    Id = processo.Id,
                    IdOrigem = processo.IdOrigem,
                    Operacao = processo.Operacao,
                    Origem = processo.Origem,
                    Situacao = processo.Situacao,
                    TimeStamp = processo.TimeStamp
                });
            }
        }

        public IQueryable<ProcessoBO.EventoBO> QueryEventos
        {
            get
            {
                return Db.GetTable<EventoDeProcessoEntity>().Select(evento => new ProcessoBO.EventoBO()
                {
                    Comentarios = evento.Comentarios,
                    Dados = evento.Dados,
                    DataEHora = evento.DataEHora,
                    Id = evento.Id,
                    IdProcesso = evento.IdProcesso,
                    IdUsuario = evento.IdUsuario,
                    TimeStamp = evento.TimeStamp,
                });
            }
        }

        public ProcessoBO ConsultaProcesso(int idProcesso)
        {
            // Two queries run: one for the process, then one for its events only if the process
            // exists; an unknown id returns null without querying events.
            if (!(QueryProcessos.FirstOrDefault(o => o.Id == idProcesso) is ProcessoBO processo)) return null;
            processo.AdicionaEventos(QueryEventos.Where(e => e.IdProcesso == idProcesso));
            return processo;
        }

        public ProcessoBO ConsultaProcessoPendente(string origem, int idOrigem)
        {
            // Situacao is compared with the literal "Pendente"; if several pending processes share
            // Origem and IdOrigem, which one FirstOrDefault returns is unspecified since no
            // ordering is applied.
            var consultaProcessoInterm = QueryProcessos.Where(p => p.Origem == origem && p.IdOrigem == idOrigem && p.Situacao == "Pendente");
            var processo = consultaProcessoInterm.FirstOrDefault();
            if (processo == null) return null;
            processo.AdicionaEventos(QueryEventos.Where(e => e.IdProcesso == processo.Id));
            return processo;
        }
        /// <summary>
        /// Grava um processo.
        /// Processos que já existem são alterados e processos novos são incluídos.
        /// Eventos são incluídos.
        /// </summary>
        /// <param name="processo"></param>
        public void SalvaProcesso(ProcessoBO processo)
        {
            // The process row is handled before its events, and events are saved whether the
            // process was inserted or updated.
            salvaProcesso(processo);
            salvaEventos(processo);
        }

        /// <summary>
        /// Exclui o processo correspondente e todos os eventos relacionados.
        /// </summary>
        /// <param name="idProcesso"></param>
        public void ExcluiProcesso(int idProcesso)
        {
            // The process row and its events are queued for deletion.
            var processo = Db.GetTable<ProcessoEntity>().Cast<ProcessoEntity>().Where(p => p.Id == idProcesso).FirstOrDefault();
            if (processo == null)
            {
                throw new Exception(String.Format("Processo {0} não encontrado!", idProcesso));
            }
            // ToList loads the matching events before the loop queues each one for removal; a
            // process with no events only queues its own row.
            foreach (var evento in Db.GetTable<EventoDeProcessoEntity>().Where(e => e.IdProcesso == idProcesso).ToList())
            {
                Db.GetTable<EventoDeProcessoEntity>().DeleteOnSubmit(evento);
            }
            Db.GetTable<ProcessoEntity>().DeleteOnSubmit(processo);
        }

        /// <summary>
        /// adapta copies Id from the business object, so new processes and events need an id from
        /// these methods before SalvaProcesso is called.
        /// </summary>
        public int ProximoIdDeProcesso()
        {
            return IdProvider.NextId<ProcessoEntity>();
        }

        public int ProximoIdDeEvento()
        {
            return IdProvider.NextId<EventoDeProcessoEntity>();
        }

        private void salvaProcesso(ProcessoBO processo)
        {
            var table = Db.GetTable<ProcessoEntity>();
            // A null TimeStamp marks a process that was never saved, so a new entity is queued for
            // insert; otherwise the row with the same Id is loaded and overwritten in place, and a
            // missing row throws.
            if (processo.TimeStamp == null)
            {
                var entity = new ProcessoEntity();
                adapta(processo, entity);
                // After this subscription, the business object's EntityChanged receives later
                // property changes of this entity.
                entity.PropertyChanged += new PropertyChangedEventHandler(processo.EntityChanged);
                table.InsertOnSubmit(entity);
            }
            else
            {
                var entity = table.Cast<ProcessoEntity>().Where(a => a.Id == processo.Id).FirstOrDefault();
                if (entity == null)
                {
                    throw new Exception(String.Format("Processo {0} não encontrado!", processo.Id));
                }
                adapta(processo, entity);
                entity.PropertyChanged += new PropertyChangedEventHandler(processo.EntityChanged);
            }
        }

        private void salvaEventos(ProcessoBO processo)
        {
            var table = Db.GetTable<EventoDeProcessoEntity>();
            var eventosExistentesQuery = Db.GetTable<EventoDeProcessoEntity>().Where(e => e.IdProcesso == processo.Id);
            // The process's existing events are loaded once into a dictionary keyed by event Id,
            // so each event is matched without a query per event; ToDictionary throws if two rows
            // share an Id.
            Dictionary<int, EventoDeProcessoEntity> eventosExistentes = eventosExistentesQuery.ToDictionary(e => e.Id);
            foreach (var evento in processo.Eventos)
            {
                if (evento.TimeStamp == null)
                {
                    var entity = new EventoDeProcessoEntity();
                    adapta(evento, entity);
                    entity.PropertyChanged += new PropertyChangedEventHandler(evento.EntityChanged);
                    table.InsertOnSubmit(entity);
                }
                else
                {
                    // An event that has a TimeStamp but no row under this process throws instead
                    // of being inserted; for example, event 7 stored under process 3 but saved
                    // with process 5 is not found.
                    if (!eventosExistentes.TryGetValue(evento.Id, out EventoDeProcessoEntity entity))
                    {
                        throw new Exception(String.Format("Evento {0} do processo {1} não encontrado!", evento.Id, processo.Id));
                    }
                    if (entity == null)
                    {
                        throw new Exception(String.Format("Processo {0} não encontrado!", processo.Id));
                    }
                    adapta(evento, entity);
                    entity.PropertyChanged += new PropertyChangedEventHandler(evento.EntityChanged);
                }
            }
        }

        /// <summary>
        /// Every field except TimeStamp is assigned directly; TimeStamp is passed to Copia.
        /// </summary>
        private void adapta(Domain.Administracao.ProcessoBO bo, DataAccess.Entity.ProcessoEntity entity)
        {
            entity.DadosOriginais = bo.DadosOriginais;
            entity.Id = bo.Id;
            entity.IdOrigem = bo.IdOrigem;
            entity.Operacao = bo.Operacao;
            entity.Origem = bo.Origem;
            entity.Situacao = bo.Situacao;
            Copia(bo.TimeStamp, entity.TimeStamp);
        }

        private void adapta(ProcessoBO.EventoBO bo, EventoDeProcessoEntity entity)
        {
            entity.Comentarios = bo.Comentarios;
            entity.Dados = bo.Dados;
            entity.DataEHora = bo.DataEHora;
            entity.Id = bo.Id;
            entity.IdProcesso = bo.IdProcesso;
            entity.IdUsuario = bo.IdUsuario;
            Copia(bo.TimeStamp, entity.TimeStamp);
        }
    }
}
