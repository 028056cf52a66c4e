/*
 * Reads folders and their per-user permissions. The list returns only folders with an authorised
 * permission row for the user. The single lookup loads the folder, then its permission rows with
 * user names. The default list builds one unsaved permission per active user.
 */
using System.Collections.Generic;
using System.Linq;
using DataAccess.Entity;
using DataTransfer.DTO;
using DataTransfer.Proxy;

namespace DataAccess.Reader
{
    public class PastaReader : BasicReader
    {
        /// <summary>
        /// The folders the user is authorised in, by name.
        /// </summary>
        public List<PastaProxy> ListaPastas(int idUsuario)
        {
            // This query is not run here; it becomes a subquery of the next statement, so only
            // folders with an authorised row for this user pass.
            var autorizadas = Db.GetTable<PermissaoDePastaEntity>().Cast<PermissaoDePastaEntity>().Where(p => p.IdUsuario == idUsuario && p.Autorizado).Select(p => p.IdPasta);
            return Db.GetTable<PastaEntity>().Cast<PastaEntity>().Where(p => autorizadas.Contains(p.Id))
                .OrderBy(p => p.Nome).Select(p => new PastaProxy { Id = p.Id, Nome = p.Nome }).ToList();
        }

        /// <summary>
        /// The folder with its permissions; null when there is none.
        /// </summary>
        public PastaDTO ConsultaPasta(int idPasta)
        {
            var pasta = Db.GetTable<PastaEntity>().Cast<PastaEntity>().Where(p => p.Id == idPasta)
                .Select(p => new PastaDTO { Id = p.Id, Nome = p.Nome, TimeStamp = p.TimeStamp }).FirstOrDefault();
            // An unknown folder returns null before any permission query runs.
            if (pasta == null)
                return null;
            // The inner join with users drops a permission row whose user is missing. Inactive
            // users are kept here, unlike in the default list.
            pasta.Permissoes = (from permissao in Db.GetTable<PermissaoDePastaEntity>().Cast<PermissaoDePastaEntity>()
                                join usuario in Db.GetTable<UsuarioEntity>().Cast<UsuarioEntity>() on permissao.IdUsuario equals usuario.Id
                                where permissao.IdPasta == idPasta
                                orderby usuario.Nome
                                select new PastaDTO.Permissao { IdUsuario = usuario.Id, NomeDoUsuario = usuario.Nome, Autorizado = permissao.Autorizado }).ToList();
            return pasta;
        }

        /// <summary>
        /// One entry per active user, authorised only for the given one (the folder's creator).
        /// </summary>
        public List<PastaDTO.Permissao> ListaPermissoesPadrao(int idUsuario)
        {
            // Authorised is true only where the ids match. For example, id 5 among users 3, 5 and
            // 8 marks only user 5.
            return Db.GetTable<UsuarioEntity>().Cast<UsuarioEntity>().Where(u => u.Ativo).OrderBy(u => u.Nome)
                .Select(u => new PastaDTO.Permissao { IdUsuario = u.Id, NomeDoUsuario = u.Nome, Autorizado = u.Id == idUsuario }).ToList();
        }
    }
}
