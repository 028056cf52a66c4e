/*
 * Builds the cost-centre access list for one user. It loads the user's permission rows and all
 * cost centres into memory, then pairs them, so every cost centre appears and is marked allowed
 * when a permission row exists.
 */
using System.Linq;
using DataAccess.Entity;
using DataTransfer.DTO;

namespace DataAccess.Reader
{
    public class PermissoesDeAcessoACentrosDeCustosReader : BasicReader
    {
        /// <summary>
        /// Every cost centre by name, marked with the user's permission when it has one.
        /// </summary>
        public PermissoesDeAcessoACentrosDeCustosDTO ListaPermissoes(int idUsuario)
        {
            var permissoes = Db.GetTable<PermissaoDeAcessoACentroDeCustoEntity>().Cast<PermissaoDeAcessoACentroDeCustoEntity>().Where(p => p.IdUsuario == idUsuario).ToList();
            var registros = Db.GetTable<CentroDeCustoEntity>().Cast<CentroDeCustoEntity>().OrderBy(r => r.Nome).Select(r => new { r.Id, Nome = r.Nome }).ToList();
            return new PermissoesDeAcessoACentrosDeCustosDTO
            {
                IdUsuario = idUsuario,
                CentrosDeCustos = registros.Select(r =>
                {
                    // The search runs in memory. With duplicate rows for a centre the first is
                    // used, and with no row IdPermissao stays null and access is off.
                    var permissao = permissoes.FirstOrDefault(p => p.IdCentroDeCusto == r.Id);
                    return new PermissoesDeAcessoACentrosDeCustosDTO.CentroDeCustos { IdPermissao = permissao?.Id, IsAcessoPermitido = permissao != null, IdCentroDeCustos = r.Id, Nome = r.Nome };
                }).ToList()
            };
        }
    }
}
