/*
 * Builds the farm access list for one user. It loads the user's permission rows and all farms into
 * memory, then pairs them so every farm appears and is marked allowed when a permission row
 * exists.
 */
using System.Linq;
using DataAccess.Entity;
using DataTransfer.DTO;

namespace DataAccess.Reader
{
    public class PermissoesDeAcessoAGranjasReader : BasicReader
    {
        /// <summary>
        /// Every farm by name, marked with the user's permission when it has one.
        /// </summary>
        public PermissoesDeAcessoAGranjasDTO ListaPermissoes(int idUsuario)
        {
            var permissoes = Db.GetTable<PermissaoDeAcessoAGranjaEntity>().Cast<PermissaoDeAcessoAGranjaEntity>().Where(p => p.IdUsuario == idUsuario).ToList();
            var granjas = Db.GetTable<GranjaEntity>().Cast<GranjaEntity>().OrderBy(g => g.Nome).Select(g => new { g.Id, g.Nome }).ToList();
            return new PermissoesDeAcessoAGranjasDTO
            {
                IdUsuario = idUsuario,
                Granjas = granjas.Select(g =>
                {
                    // Matched in memory; the first of any duplicates wins. With no row,
                    // IdPermissao is null and access is off.
                    var permissao = permissoes.FirstOrDefault(p => p.IdGranja == g.Id);
                    return new PermissoesDeAcessoAGranjasDTO.Granja { IdPermissao = permissao?.Id, IsAcessoPermitido = permissao != null, IdGranja = g.Id, Nome = g.Nome };
                }).ToList()
            };
        }
    }
}
