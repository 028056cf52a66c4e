/*
 * Reads users as DTOs, without the password, through one shared projection that the list, the
 * lookup by id and the permission filter each narrow. The permission filter builds two subqueries:
 * one for the users allowed into a company and one for the profiles granted an interface element.
 * It keeps the active users found in both.
 */
using System.Collections.Generic;
using System.Linq;
using DataAccess.Entity;
using DataTransfer.DTO;

namespace DataAccess.Reader
{
    public class UsuarioReader : BasicReader
    {
        /// <summary>
        /// This is built fresh on each get and does not run until a caller enumerates it, so each
        /// method adds its filter and ordering to one query.
        /// </summary>
        private IQueryable<UsuarioDTO> QueryUsuarios
        {
            get
            {
                return Db.GetTable<UsuarioEntity>().Cast<UsuarioEntity>().Select(u => new UsuarioDTO
                {
                    Id = u.Id, Nome = u.Nome, IdPerfil = u.IdPerfil, Ativo = u.Ativo, ValorAlcadaCompras = u.ValorAlcadaCompras, TimeStamp = u.TimeStamp
                });
            }
        }

        /// <summary>
        /// Every user, by name (without the password).
        /// </summary>
        public List<UsuarioDTO> ListaUsuarios()
        {
            return QueryUsuarios.OrderBy(u => u.Nome).ToList();
        }

        public UsuarioDTO ConsultaUsuario(int idUsuario)
        {
            // Null when no user has the id.
            return QueryUsuarios.Where(u => u.Id == idUsuario).FirstOrDefault();
        }

        /// <summary>
        /// The active users who may access the company and whose profile holds the permission on
        /// the interface element, by name.
        /// </summary>
        public List<UsuarioDTO> ListaUsuariosAtivosComPermissao(int idEmpresa, int idElementoDeInterface)
        {
            var comEmpresa = Db.GetTable<PermissaoDeAcessoAEmpresaEntity>().Cast<PermissaoDeAcessoAEmpresaEntity>().Where(p => p.IdEmpresa == idEmpresa).Select(p => p.IdUsuario);
            var perfis = Db.GetTable<PermissaoPorFuncionalidadeEntity>().Cast<PermissaoPorFuncionalidadeEntity>().Where(p => p.IdElementoDeInterface == idElementoDeInterface).Select(p => p.IdPerfil);
            return QueryUsuarios.Where(u => u.Ativo && comEmpresa.Contains(u.Id) && perfis.Contains(u.IdPerfil)).OrderBy(u => u.Nome).ToList();
        }
    }
}
