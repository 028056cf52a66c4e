/*
 * Lists the files attached to a record, identified by its origin string and id, together with the
 * name of the user who added each one. The result is wrapped with those two keys.
 */
using System.Linq;
using DataAccess.Entity;
using DataTransfer.DTO;

namespace DataAccess.Reader
{
    public class DocumentosVinculadosReader : BasicReader
    {
        /// <summary>
        /// The documents linked to the record, newest first, without their content.
        /// </summary>
        public DocumentosVinculadosDTO ListaDocumentosVinculados(string origem, int idOrigem)
        {
            // The user join is a left join: a file without a matching user stays, with
            // NomeDoUsuario null. Equal timestamps fall back to the higher Id first. No match
            // gives an empty list, not null.
            return new DocumentosVinculadosDTO
            {
                Origem = origem,
                IdOrigem = idOrigem,
                Documentos = (from arquivo in Db.GetTable<ArquivoEntity>().Cast<ArquivoEntity>()
                              join usuario in Db.GetTable<UsuarioEntity>().Cast<UsuarioEntity>() on arquivo.IdUsuario equals usuario.Id into usuarios
                              from usuario in usuarios.DefaultIfEmpty()
                              where arquivo.Origem == origem && arquivo.IdOrigem == idOrigem
                              orderby arquivo.DataEHora descending, arquivo.Id descending
                              select new ArquivoDTO
                              {
                                  Id = arquivo.Id,
                                  IdPasta = arquivo.IdPasta,
                                  Nome = arquivo.Nome,
                                  Extensao = arquivo.Extensao,
                                  Origem = arquivo.Origem,
                                  IdOrigem = arquivo.IdOrigem,
                                  DataEHora = arquivo.DataEHora,
                                  NomeDoUsuario = usuario.Nome,
                                  TimeStamp = arquivo.TimeStamp
                              }).ToList()
            };
        }
    }
}
