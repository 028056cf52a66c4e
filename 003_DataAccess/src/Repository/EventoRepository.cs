/*
 * Each stock event given becomes a new row with its item, lot, storage place and the quantity,
 * value and mean cost before and after the event; nothing here updates or deletes.
 */
using System.Collections.Generic;
using DataAccess.Entity;
using Domain.Evento;
using Domain.interfaces;

namespace DataAccess.Repository
{
    /// <summary>
    /// Stock card events, kept in EventoDeEstoque.
    /// </summary>
    public class EventoRepository : RepositoryBase, IEventoRepository
    {
        /// <summary>
        /// Every event becomes an insert whatever its Id, and rows reach the database only on the
        /// context's next SubmitChanges; an empty sequence queues nothing.
        /// </summary>
        public void SalvaEventos(IEnumerable<EventoBO> eventos)
        {
            var tabela = Db.GetTable<EventoDeEstoqueEntity>();
            foreach (var evento in eventos)
            {
                var entity = new EventoDeEstoqueEntity
                {
                    Tipo = evento.Tipo,
                    DataEHora = evento.DataEHora,
                    IdLocalDeArmazenagem = evento.IdLocalDeArmazenagem,
                    IdItemDeEstoque = evento.IdItemDeEstoque,
                    IdLote = evento.IdLote,
                    DataReferencia = evento.DataReferencia,
                    QuantidadeAnterior = evento.QuantidadeAnterior,
                    Quantidade = evento.Quantidade,
                    ValorAnterior = evento.ValorAnterior,
                    Valor = evento.Valor,
                    CustoMedioAnterior = evento.CustoMedioAnterior,
                    CustoMedio = evento.CustoMedio
                };
                // The event hears the generated Id and TimeStamp after submit.
                entity.PropertyChanged += evento.EntityChanged;
                // Only queued, so a single submit writes the whole batch.
                tabela.InsertOnSubmit(entity);
            }
        }
    }
}
