/*
 * Builds the company access list for one user. It loads the user's permission rows and all
 * companies into memory, then pairs them so every company appears and is marked allowed when a
 * permission row exists.
 */
using System.Linq;
using DataAccess.Entity;
using DataTransfer.DTO;

namespace DataAccess.Reader
{
    public class PermissoesDeAcessoAEmpresasReader : BasicReader
    {
        /// <summary>
        /// Every company by name, marked with the user's permission when it has one.
        /// </summary>
        public PermissoesDeAcessoAEmpresasDTO ListaPermissoes(int idUsuario)
        {
            var permissoes = Db.GetTable<PermissaoDeAcessoAEmpresaEntity>().Cast<PermissaoDeAcessoAEmpresaEntity>().Where(p => p.IdUsuario == idUsuario).ToList();
            var registros = Db.GetTable<EmpresaEntity>().Cast<EmpresaEntity>().OrderBy(r => r.Nome).Select(r => new { r.Id, Nome = r.Nome }).ToList();
            return new PermissoesDeAcessoAEmpresasDTO
            {
                IdUsuario = idUsuario,
                Empresas = registros.Select(r =>
                {
                    // Matched in memory; the first of any duplicates wins. With no row,
                    // IdPermissao is null and access is off.
                    var permissao = permissoes.FirstOrDefault(p => p.IdEmpresa == r.Id);
                    return new PermissoesDeAcessoAEmpresasDTO.Empresa { IdPermissao = permissao?.Id, IsAcessoPermitido = permissao != null, IdEmpresa = r.Id, Nome = r.Nome };
                }).ToList()
            };
        }
    }
}
