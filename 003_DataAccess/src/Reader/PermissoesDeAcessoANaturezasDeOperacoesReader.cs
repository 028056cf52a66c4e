/*
 * Builds the operation-nature access list for one user. It loads the user's permission rows and
 * all natures into memory, sorted by name, then pairs them so every nature appears and is marked
 * allowed when a permission row exists.
 */
using System.Linq;
using DataAccess.Entity;
using DataTransfer.DTO;

namespace DataAccess.Reader
{
    public class PermissoesDeAcessoANaturezasDeOperacoesReader : BasicReader
    {
        /// <summary>
        /// Every operation nature by name, marked with the user's permission when it has one.
        /// </summary>
        public PermissoesDeAcessoANaturezasDeOperacoesDTO ListaPermissoes(int idUsuario)
        {
            var permissoes = Db.GetTable<PermissaoDeAcessoANaturezaDeOperacaoEntity>().Cast<PermissaoDeAcessoANaturezaDeOperacaoEntity>().Where(p => p.IdUsuario == idUsuario).ToList();
            var registros = Db.GetTable<NaturezaDeOperacaoEntity>().Cast<NaturezaDeOperacaoEntity>().OrderBy(r => r.Nome).Select(r => new { r.Id, Nome = r.Nome }).ToList();
            return new PermissoesDeAcessoANaturezasDeOperacoesDTO
            {
                IdUsuario = idUsuario,
                Naturezas = registros.Select(r =>
                {
                    // Matched in memory, once per nature. The first of any duplicate rows wins,
                    // and with no row IdPermissao stays null and access is off.
                    var permissao = permissoes.FirstOrDefault(p => p.IdNatureza == r.Id);
                    return new PermissoesDeAcessoANaturezasDeOperacoesDTO.Natureza { IdPermissao = permissao?.Id, IsAcessoPermitido = permissao != null, IdNatureza = r.Id, Nome = r.Nome };
                }).ToList()
            };
        }
    }
}
