/*
 * Builds the business-unit access list for one user. It loads the user's permission rows and all
 * units into memory, sorted by name, then pairs them so every unit appears and is marked allowed
 * when a permission row exists.
 */
using System.Linq;
using DataAccess.Entity;
using DataTransfer.DTO;

namespace DataAccess.Reader
{
    public class PermissoesDeAcessoAUnidadesDeNegociosReader : BasicReader
    {
        /// <summary>
        /// Every business unit by name, marked with the user's permission when it has one.
        /// </summary>
        public PermissoesDeAcessoAUnidadesDeNegociosDTO ListaPermissoes(int idUsuario)
        {
            var permissoes = Db.GetTable<PermissaoDeAcessoAUnidadeDeNegocioEntity>().Cast<PermissaoDeAcessoAUnidadeDeNegocioEntity>().Where(p => p.IdUsuario == idUsuario).ToList();
            var registros = Db.GetTable<UnidadeDeNegocioEntity>().Cast<UnidadeDeNegocioEntity>().OrderBy(r => r.Nome).Select(r => new { r.Id, Nome = r.Nome }).ToList();
            return new PermissoesDeAcessoAUnidadesDeNegociosDTO
            {
                IdUsuario = idUsuario,
                Unidades = registros.Select(r =>
                {
                    // Matched in memory, once per unit. The first of any duplicate rows wins, and
                    // with no row IdPermissao stays null and access is off.
                    var permissao = permissoes.FirstOrDefault(p => p.IdUnidadeDeNegocio == r.Id);
                    return new PermissoesDeAcessoAUnidadesDeNegociosDTO.Unidade { IdPermissao = permissao?.Id, IsAcessoPermitido = permissao != null, IdUnidadeDeNegocio = r.Id, Nome = r.Nome };
                }).ToList()
            };
        }
    }
}
