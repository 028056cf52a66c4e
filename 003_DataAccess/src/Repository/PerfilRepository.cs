/*
 * Profiles are read by id or as a list sorted by name, saved by Id (0 inserts), and deleted
 * together with their functionality permissions. Writes are queued on the context, and a delete is
 * refused while any user still has the profile.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DataAccess.Entity;
using Domain.Administracao;
using Domain.interfaces;

namespace DataAccess.Repository
{
    public class PerfilRepository : RepositoryBase, IPerfilRepository
    {
        private IQueryable<PerfilBO> QueryPerfis
        {
            get
            {
                // The projection is composed into each caller's query, so filtering and ordering
                // run in the database.
                return from perfil in Db.GetTable<PerfilEntity>()
                       select new PerfilBO
                       {
                           Id = perfil.Id,
                           Nome = perfil.Nome,
                           TimeStamp = perfil.TimeStamp
                       };
            }
        }

        /// <summary>
        /// Returns null when no profile has this id.
        /// </summary>
        public PerfilBO ConsultaPerfil(int idPerfil)
        {
            return QueryPerfis.Where(p => p.Id == idPerfil).FirstOrDefault();
        }

        /// <summary>
        /// Every profile, by name.
        /// </summary>
        public List<PerfilBO> ListaPerfis()
        {
            return QueryPerfis.OrderBy(p => p.Nome).ToList();
        }

        /// <summary>
        /// Id 0 inserts; any other Id must exist. Written by the next SubmitChanges.
        /// </summary>
        public void SalvaPerfil(PerfilBO perfil)
        {
            var tabela = Db.GetTable<PerfilEntity>();
            PerfilEntity entity;
            if (perfil.Id == 0)
            {
                entity = new PerfilEntity();
                tabela.InsertOnSubmit(entity);
            }
            else
            {
                entity = tabela.Cast<PerfilEntity>().Where(p => p.Id == perfil.Id).FirstOrDefault();
                if (entity == null)
                    throw new Exception($"Perfil {perfil.Id} não encontrado!");
            }
            entity.Nome = perfil.Nome;
            // The BO's TimeStamp is copied for a new profile as well as for an existing one.
            Copia(perfil.TimeStamp, entity.TimeStamp);
            // The BO is subscribed to the entity's property changes, so changes raised on the row
            // reach it.
            entity.PropertyChanged += perfil.EntityChanged;
        }

        public void ExcluiPerfil(int idPerfil)
        {
            var tabela = Db.GetTable<PerfilEntity>();
            var entity = tabela.Cast<PerfilEntity>().Where(p => p.Id == idPerfil).FirstOrDefault();
            if (entity == null)
                throw new Exception($"Perfil {idPerfil} não encontrado!");
            // A single user with this profile is enough to refuse the delete, and the check runs
            // before anything is queued.
            if (Db.GetTable<UsuarioEntity>().Cast<UsuarioEntity>().Any(u => u.IdPerfil == idPerfil))
                throw new Exception("Não é possível excluir o perfil porque há usuários com ele!");
            var permissoes = Db.GetTable<PermissaoPorFuncionalidadeEntity>();
            // The profile's functionality permissions are queued for deletion ahead of the profile
            // row itself.
            permissoes.DeleteAllOnSubmit(permissoes.Cast<PermissaoPorFuncionalidadeEntity>().Where(p => p.IdPerfil == idPerfil).ToList());
            tabela.DeleteOnSubmit(entity);
        }
    }
}
