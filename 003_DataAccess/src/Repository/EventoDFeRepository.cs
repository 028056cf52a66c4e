/*
 * Maps stored DF-e event rows to EventoDFeBO objects for reading and copies those objects back
 * onto LINQ to SQL entities for saving. Reads go through the QueryEventos projection, so filters
 * stay part of the database query. SalvaEventos loads every existing row it needs in one query,
 * then either queues a new entity for insert or updates the loaded one. Nothing is submitted here:
 * the changes stay pending on the shared Db context until it submits them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Domain.Compras;
using Domain.interfaces;
using DataAccess.Entity;
using System.Linq.Expressions;
using System.Data.Linq;

namespace DataAccess.Repository
{
    public class EventoDFeRepository : RepositoryBase, IEventoDFeRepository
    {
        #region Propiedades / Atributos
        /// <summary>
        /// The projection is deferred, so Where clauses added by callers, such as ListaEventos, run
        /// against the table and are not applied in memory.
        /// </summary>
        public IQueryable<EventoDFeBO> QueryEventos
        {
            get
            {
                return from resumo in Db.GetTable<EventoDFeEntity>() select new EventoDFeBO
                {
                    ArquivoXml = resumo.ArquivoXml,
                    ChaveDeAcesso = resumo.ChaveDeAcesso,
                    CnpjCpfDestinatario = resumo.CnpjCpfDestinatario,
                    CodigoManifestacao = resumo.CodigoManifestacao,
                    DataDeEmissao = resumo.DataDeEmissao,
                    DataDoRecebimento = resumo.DataDoRecebimento,
                    Id = resumo.Id,
                    Nsu = resumo.Nsu,
                    NumeroDoProtocolo = resumo.NumeroDoProtocolo,
                    SituacaoNFe = resumo.SituacaoNFe,
                    TimeStamp = resumo.TimeStamp,
                    TipoDeOperacao = resumo.TipoDeOperacao
                };
            }
        }
        #endregion
        #region Metodos
        /// <summary>
        /// nsus.Contains becomes an IN filter on Nsu. An empty nsus therefore gives an empty list.
        /// </summary>
        public List<EventoDFeBO> ListaEventos(string cnpjCpfDestinatario, IEnumerable<string> nsus)
        {
            return this.QueryEventos.Where(evento => evento.CnpjCpfDestinatario == cnpjCpfDestinatario && nsus.Contains(evento.Nsu)).ToList();
        }
        public void SalvaEventos(IEnumerable<EventoDFeBO> eventos)
        {
            var tabela = Db.GetTable<EventoDFeEntity>();
            // Distinct keeps the IN list short when several events share an Id. An Id of 0 can be
            // in the list, but it matches no stored row.
            var ids = eventos.Select(r => r.Id).Distinct().ToList();
            // The key lookup is skipped when there are no events. Keying by Id lets each event
            // find its loaded entity without another query.
            Dictionary<int, EventoDFeEntity> todosEventos = ids.Any() ?
              tabela.Cast<EventoDFeEntity>().Where(e => ids.Contains(e.Id)).ToDictionary(r => r.Id) : new Dictionary<int, EventoDFeEntity>();

            foreach (var evento in eventos)
            {
                // Id 0 marks an event that was never stored. It gets a new entity that is queued
                // for insert.
                if (evento.Id == 0)
                {
                    var entity = new EventoDFeEntity();
                    adapta(evento, entity);
                    // The business object's EntityChanged handler receives the entity's later
                    // property changes.
                    entity.PropertyChanged += evento.EntityChanged;
                    tabela.InsertOnSubmit(entity);
                }
                else if (todosEventos.ContainsKey(evento.Id))
                {
                    // The loaded entity is updated in place, and the context's change tracking
                    // records the edit. An event whose nonzero Id has no stored row is skipped
                    // without error.
                    var entity = todosEventos[evento.Id];
                    adapta(evento, entity);
                    entity.PropertyChanged += evento.EntityChanged;
                }
            }
        }
        #endregion
        #region Metodos Auxiliares
        /// <summary>
        /// Copies every mapped field except Id, so an entity keeps its own key.
        /// </summary>
        private void adapta(EventoDFeBO bo, EventoDFeEntity entity)
        {
            Copia(bo.TimeStamp, entity.TimeStamp);
            entity.ArquivoXml=bo.ArquivoXml;
            entity.ChaveDeAcesso=bo.ChaveDeAcesso;
            entity.CnpjCpfDestinatario=bo.CnpjCpfDestinatario;
            entity.CodigoManifestacao=bo.CodigoManifestacao;
            entity.DataDeEmissao=bo.DataDeEmissao;
            entity.DataDoRecebimento=bo.DataDoRecebimento;
            entity.Nsu=bo.Nsu;
            entity.NumeroDoProtocolo=bo.NumeroDoProtocolo;
            entity.SituacaoNFe=bo.SituacaoNFe;
            entity.TipoDeOperacao = bo.TipoDeOperacao;
        }
        #endregion
    }
}
