/*
 * Reads users by id, by name, or as the user of the current unit's session, and checks a name and
 * password. Writes queue an insert, update or delete on the shared Db context. The shared
 * projection leaves out the password, so only ConsultaUsuario loads it.
 */
using System;
using System.Linq;
using DataAccess.Entity;
using Domain.Administracao;
using Domain.interfaces;

namespace DataAccess.Repository
{
    /// <summary>
    /// Users, as the documents and movements they are attributed to need them.
    /// </summary>
    public class UsuarioRepository : RepositoryBase, IUsuarioRepository
    {
        private IQueryable<UsuarioBO> QueryUsuarios
        {
            get
            {
                // A null purchase limit reads as 0, and SalvaUsuario stores 0 as null, so the two
                // mean the same.
                return Db.GetTable<UsuarioEntity>().Select(usuario => new UsuarioBO
                {
                    Ativo = usuario.Ativo,
                    Id = usuario.Id,
                    IdPerfil = usuario.IdPerfil,
                    Nome = usuario.Nome,
                    ValorAlcadaCompras = usuario.ValorAlcadaCompras ?? 0m,
                    Email = usuario.Email,
                    TimeStamp = usuario.TimeStamp
                });
            }
        }

        /// <summary>
        /// Returns null when no user has this id.
        /// </summary>
        public UsuarioBO Consulta(int idUsuario)
        {
            return QueryUsuarios.FirstOrDefault(u => u.Id == idUsuario);
        }

        public UsuarioBO ConsultaUsuarioDaSessao()
        {
            // A unit opened without a session carries user id 0, which matches no row.
            int idUsuario = Db.IdUsuario;
            if (idUsuario == 0)
            {
                return null;
            }
            return QueryUsuarios.FirstOrDefault(u => u.Id == idUsuario);
        }

        /// <summary>
        /// Returns null when no user has the name; the match follows the database's string
        /// comparison.
        /// </summary>
        public UsuarioBO Consulta(string nome)
        {
            return QueryUsuarios.FirstOrDefault(u => u.Nome == nome);
        }

        /// <summary>
        /// Returns null when the name is unknown or the password differs; a null password matches
        /// no user.
        /// </summary>
        public UsuarioBO ConsultaUsuario(string nome, string senha)
        {
            // The password is compared here, not in the query: SQL Server's comparison ignores
            // case and trailing blanks, a password must match exactly.
            return Db.GetTable<UsuarioEntity>()
                     .Where(usuario => usuario.Nome == nome)
                     .Select(usuario => new UsuarioBO
                     {
                         Ativo = usuario.Ativo,
                         Id = usuario.Id,
                         IdPerfil = usuario.IdPerfil,
                         Nome = usuario.Nome,
                         Senha = usuario.Senha,
                         TimeStamp = usuario.TimeStamp
                     })
                     .AsEnumerable()
                     .FirstOrDefault(usuario => senha != null && String.Equals(usuario.Senha, senha, StringComparison.Ordinal));
        }

        public void SalvaUsuario(UsuarioBO usuario)
        {
            var tabela = Db.GetTable<UsuarioEntity>();
            UsuarioEntity entity;
            // Id 0 queues an insert; any other id must already exist.
            if (usuario.Id == 0)
            {
                entity = new UsuarioEntity();
                tabela.InsertOnSubmit(entity);
            }
            else
            {
                entity = tabela.Cast<UsuarioEntity>().Where(u => u.Id == usuario.Id).FirstOrDefault();
                if (entity == null)
                    throw new Exception("Usuário não encontrado!");
                // The timestamp is copied only for an existing row.
                Copia(usuario.TimeStamp, entity.TimeStamp);
            }
            entity.Nome = usuario.Nome;
            entity.IdPerfil = usuario.IdPerfil;
            entity.Ativo = usuario.Ativo;
            entity.ValorAlcadaCompras = usuario.ValorAlcadaCompras == 0m ? (decimal?)null : usuario.ValorAlcadaCompras;
            // A null Senha leaves the stored password as it is, so editing a user need not resend
            // it.
            if (usuario.Senha != null)
                entity.Senha = usuario.Senha;
            entity.PropertyChanged += usuario.EntityChanged;
        }

        public void ExcluiUsuario(int idUsuario)
        {
            var tabela = Db.GetTable<UsuarioEntity>();
            var entity = tabela.Cast<UsuarioEntity>().Where(u => u.Id == idUsuario).FirstOrDefault();
            if (entity == null)
                throw new Exception("Usuário não encontrado!");
            // Only queued; nothing is deleted until the context submits.
            tabela.DeleteOnSubmit(entity);
        }
    }
}
