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
                return Db.GetTable<UsuarioEntity>().Select(usuario => new UsuarioBO
                {
                    Ativo = usuario.Ativo,
                    Id = usuario.Id,
                    Nome = usuario.Nome,
                    TimeStamp = usuario.TimeStamp
                });
            }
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

        public UsuarioBO Consulta(string nome)
        {
            return QueryUsuarios.FirstOrDefault(u => u.Nome == nome);
        }

        public UsuarioBO ConsultaUsuario(string nome, string senha)
        {
            return Db.GetTable<UsuarioEntity>()
                     .Where(usuario => usuario.Nome == nome && usuario.Senha == senha)
                     .Select(usuario => new UsuarioBO
                     {
                         Ativo = usuario.Ativo,
                         Id = usuario.Id,
                         IdPerfil = usuario.IdPerfil,
                         Nome = usuario.Nome,
                         Senha = usuario.Senha,
                         TimeStamp = usuario.TimeStamp
                     })
                     .FirstOrDefault();
        }
    }
}
