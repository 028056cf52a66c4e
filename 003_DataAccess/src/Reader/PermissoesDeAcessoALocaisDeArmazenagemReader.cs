/*
 * Builds the storage-location access list for one user. It loads the user's permission rows and
 * all locations into memory, sorted by name, then pairs them so every location appears and is
 * marked allowed when a permission row exists.
 */
using System.Linq;
using DataAccess.Entity;
using DataTransfer.DTO;

namespace DataAccess.Reader
{
    public class PermissoesDeAcessoALocaisDeArmazenagemReader : BasicReader
    {
        /// <summary>
        /// Every storage location by name, marked with the user's permission when it has one.
        /// </summary>
        public PermissoesDeAcessoALocaisDeArmazenagemDTO ListaPermissoes(int idUsuario)
        {
            var permissoes = Db.GetTable<PermissaoDeLocalDeArmazenagemEntity>().Cast<PermissaoDeLocalDeArmazenagemEntity>().Where(p => p.IdUsuario == idUsuario).ToList();
            var locais = Db.GetTable<LocalDeArmazenagemEntity>().Cast<LocalDeArmazenagemEntity>().OrderBy(l => l.Nome).Select(l => new { l.Id, l.Nome }).ToList();
            return new PermissoesDeAcessoALocaisDeArmazenagemDTO
            {
                IdUsuario = idUsuario,
                LocaisDeArmazenagem = locais.Select(l =>
                {
                    // Matched in memory, once per location. The first of any duplicate rows wins,
                    // and with no row IdPermissao stays null and access is off.
                    var permissao = permissoes.FirstOrDefault(p => p.IdLocalDeArmazenagem == l.Id);
                    return new PermissoesDeAcessoALocaisDeArmazenagemDTO.LocalDeArmazenagem { IdPermissao = permissao?.Id, IsAcessoPermitido = permissao != null, IdLocalDeArmazenagem = l.Id, Nome = l.Nome };
                }).ToList()
            };
        }
    }
}
