/*
 * Reads and saves column visibility preferences for each user and view, through the unit of work's
 * context. QueryPreferencias builds the business objects inside an IQueryable, so Lista's filter
 * on user and view still runs in the database. SalvaPreferencia queues the insert or update of one
 * preference, which is written only when the shared context is submitted.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DataAccess.Entity;
using Domain.Administracao;
using Domain.interfaces;

namespace DataAccess.Repository
{
    /// <summary>
    /// Column preferences of users, per view.
    /// </summary>
    public class PreferenciaDeColunaRepository : RepositoryBase, IPreferenciaDeColunaRepository
    {
        /// <summary>
        /// Built from Db on every access, so it always uses the context of the current thread's
        /// unit of work. Outside a unit of work, Db throws InvalidOperationException.
        /// </summary>
        private IQueryable<PreferenciaDeColunaBO> QueryPreferencias
        {
            get
            {
                return Db.GetTable<PreferenciaDeColunaEntity>().Select(preferencia => new PreferenciaDeColunaBO
                {
                    Id = preferencia.Id,
                    IdUsuario = preferencia.IdUsuario,
                    NomeDaView = preferencia.NomeDaView,
                    NomeDaColuna = preferencia.NomeDaColuna,
                    IsVisivel = preferencia.IsVisivel,
                    TimeStamp = preferencia.TimeStamp
                });
            }
        }

        public List<PreferenciaDeColunaBO> Lista(int idUsuario, string nomeDaView)
        {
            return QueryPreferencias.Where(p => p.IdUsuario == idUsuario && p.NomeDaView == nomeDaView).ToList();
        }

        public void SalvaPreferencia(PreferenciaDeColunaBO preferencia)
        {
            var tabela = Db.GetTable<PreferenciaDeColunaEntity>();
            // Id 0 means the preference is new: it is queued for insert without a lookup.
            if (preferencia.Id == 0)
            {
                var novaPreferencia = new PreferenciaDeColunaEntity();
                adapta(preferencia, novaPreferencia);
                novaPreferencia.PropertyChanged += preferencia.EntityChanged;
                tabela.InsertOnSubmit(novaPreferencia);
                return;
            }
            // An Id with no stored row throws, and nothing is queued for that preference.
            var preferenciaEntity = tabela.Cast<PreferenciaDeColunaEntity>().Where(p => p.Id == preferencia.Id).FirstOrDefault();
            if (preferenciaEntity == null)
            {
                throw new Exception("Preferência de coluna não encontrada!");
            }
            adapta(preferencia, preferenciaEntity);
            preferenciaEntity.PropertyChanged += preferencia.EntityChanged;
        }

        /// <summary>
        /// Copies every field except Id, which stays the entity's own.
        /// </summary>
        private void adapta(PreferenciaDeColunaBO bo, PreferenciaDeColunaEntity entity)
        {
            entity.IdUsuario = bo.IdUsuario;
            entity.NomeDaView = bo.NomeDaView;
            entity.NomeDaColuna = bo.NomeDaColuna;
            entity.IsVisivel = bo.IsVisivel;
            Copia(bo.TimeStamp, entity.TimeStamp);
        }
    }
}
