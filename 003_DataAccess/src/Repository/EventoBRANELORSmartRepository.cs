/*
 * Maps event rows between the EventoBRANELORSmartEntity table and EventoBRANELORSmartBO objects
 * through Db. Reads use a projection query, and writes copy BO fields onto tracked entities. Saves
 * only queue an insert or change a tracked entity, and nothing here submits, so the caller must
 * persist the changes.
 */
using System;
using System.Linq;
using DataAccess.Entity;
using Domain.BRANELORSmart;
using Domain.interfaces;

namespace DataAccess.Repository
{
    public class EventoBRANELORSmartRepository : RepositoryBase, IEventoBRANELORSmartRepository
    {

        /// <summary>
        /// Projects each row into a new BO, which leaves callers detached from the tracked
        /// entities. The query stays deferred, so a later Where or OrderBy runs in the same
        /// database query.
        /// </summary>
        private IQueryable<EventoBRANELORSmartBO> QueryEventos {
            get {
                var query = from evento in Db.GetTable<EventoBRANELORSmartEntity>()
                    select new EventoBRANELORSmartBO()
                    {
                        Id = evento.Id,

                        Dados = evento.Dados,

                        DataEHora = evento.DataEHora,

                        Excecoes = evento.Excecoes,

                        NumeroDeItens = evento.NumeroDeItens,

                        NumeroDeSucessos = evento.NumeroDeSucessos,

                        NumeroDeExcecoes = evento.NumeroDeExcecoes,

                        Origem = evento.Origem,
                            
                        TimeStamp = evento.TimeStamp
                    };
                return query;
            }
        }


        public EventoBRANELORSmartBO ConsultaUltimoEvento(string origem)
        {
            // Returns the event with the highest Id for the origin, or null if that origin has
            // none. For example, Ids 3 and 7 for that origin return 7.
            return QueryEventos.Where(evento => evento.Origem == origem).OrderByDescending(evento => evento.Id).FirstOrDefault();
        }

        public void SalvaEvento(EventoBRANELORSmartBO evento)
        {
            // An Id of 0 marks a new event, which is inserted with the Id copied by adapta. Any
            // other Id must match a stored row, or the save throws.
            if (evento.Id == 0)
            {
                var entity = new EventoBRANELORSmartEntity();
                adapta(evento, entity);
                // Subscribes the BO's EntityChanged to the entity, so the BO hears of property
                // changes on the entity after this point.
                entity.PropertyChanged += evento.EntityChanged;
                Db.GetTable<EventoBRANELORSmartEntity>().InsertOnSubmit(entity);
            }
            else
            {
                // Loads the tracked entity, so the values adapta writes onto it are changes to
                // that existing row.
                var entity = Db.GetTable<EventoBRANELORSmartEntity>().Cast<EventoBRANELORSmartEntity>().Where(e => e.Id == evento.Id).FirstOrDefault();
                if (entity == null)
                {
                    throw new Exception(string.Format("Evento {0} não cadastrado!", evento.Id));
                }
                adapta(evento, entity);
                entity.PropertyChanged += evento.EntityChanged;
            }

        }

        private void adapta(EventoBRANELORSmartBO bo, EventoBRANELORSmartEntity entity) {
            entity.Id = bo.Id;
            entity.Dados = bo.Dados;
            entity.DataEHora = bo.DataEHora;
            entity.Excecoes = bo.Excecoes;
            entity.NumeroDeItens = bo.NumeroDeItens;
            entity.NumeroDeSucessos = bo.NumeroDeSucessos;
            entity.NumeroDeExcecoes = bo.NumeroDeExcecoes;
            entity.Origem = bo.Origem;
            Copia(bo.TimeStamp, entity.TimeStamp);
        }
    }
}
