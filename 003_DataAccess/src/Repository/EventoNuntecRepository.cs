/*
 * Records events with their time, origin, data and exceptions, inserting on Id 0 and otherwise
 * updating a stored row; changes are queued until the context's next SubmitChanges.
 */
using System;
using System.Linq;
using DataAccess.Entity;
using Domain.Nuntec;
using Domain.interfaces;

namespace DataAccess.Repository
{
    public class EventoNuntecRepository : RepositoryBase, IEventoNuntecRepository
    {
        public void SalvaEvento(EventoNuntecBO evento)
        {
            EventoNuntecEntity entity;
            if (evento.Id == 0)
            {
                entity = new EventoNuntecEntity();
                Db.GetTable<EventoNuntecEntity>().InsertOnSubmit(entity);
            }
            else
            {
                entity = Db.GetTable<EventoNuntecEntity>().Cast<EventoNuntecEntity>().Where(e => e.Id == evento.Id).FirstOrDefault();
                // An unknown Id throws with that Id in the message, before any field is changed.
                if (entity == null)
                    throw new Exception(string.Format("Evento {0} não cadastrado!", evento.Id));
            }
            entity.DataEHora = evento.DataEHora;
            entity.Origem = evento.Origem;
            entity.Dados = evento.Dados;
            entity.Excecoes = evento.Excecoes;
            Copia(evento.TimeStamp, entity.TimeStamp);
            // The business object hears the entity's changes after submit.
            entity.PropertyChanged += evento.EntityChanged;
        }
    }
}
