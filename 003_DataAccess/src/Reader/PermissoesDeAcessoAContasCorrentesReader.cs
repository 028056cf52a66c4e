/*
 * Builds the bank-account access list for one user. It loads the user's permission rows and all
 * accounts into memory, sorted by description, then pairs them so every account appears and is
 * marked allowed when a row exists.
 */
using System.Linq;
using DataAccess.Entity;
using DataTransfer.DTO;

namespace DataAccess.Reader
{
    public class PermissoesDeAcessoAContasCorrentesReader : BasicReader
    {
        /// <summary>
        /// Every bank account by name, marked with the user's permission when it has one.
        /// </summary>
        public PermissoesDeAcessoAContasCorrentesDTO ListaPermissoes(int idUsuario)
        {
            var permissoes = Db.GetTable<PermissaoDeAcessoAContaCorrenteEntity>().Cast<PermissaoDeAcessoAContaCorrenteEntity>().Where(p => p.IdUsuario == idUsuario).ToList();
            var registros = Db.GetTable<ContaCorrenteEntity>().Cast<ContaCorrenteEntity>().OrderBy(r => r.Descricao).Select(r => new { r.Id, Nome = r.Descricao }).ToList();
            return new PermissoesDeAcessoAContasCorrentesDTO
            {
                IdUsuario = idUsuario,
                ContasCorrentes = registros.Select(r =>
                {
                    // Matched in memory; the first of any duplicates wins. With no row,
                    // IdPermissao is null and access is off, and the account's description fills
                    // Descricao.
                    var permissao = permissoes.FirstOrDefault(p => p.IdContaCorrente == r.Id);
                    return new PermissoesDeAcessoAContasCorrentesDTO.ContaCorrente { IdPermissao = permissao?.Id, IsAcessoPermitido = permissao != null, IdContaCorrente = r.Id, Descricao = r.Nome };
                }).ToList()
            };
        }
    }
}
