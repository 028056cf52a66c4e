using System.Collections.Generic;
using System.Linq;
using DataAccess.Entity;
using DataTransfer.DTO;

namespace DataAccess.Reader
{
    public class ArquivosReader : BasicReader
    {
        private IQueryable<ArquivoDTO> QueryArquivos
        {
            get
            {
                return from arquivo in Db.GetTable<ArquivoEntity>().Cast<ArquivoEntity>()
                       join usuario in Db.GetTable<UsuarioEntity>().Cast<UsuarioEntity>() on arquivo.IdUsuario equals usuario.Id into usuarios
                       from usuario in usuarios.DefaultIfEmpty()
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
                           Conteudo = arquivo.Conteudo,
                           TimeStamp = arquivo.TimeStamp
                       };
            }
        }

        /// <summary>
        /// The files, with their content, linked to the given records of the origin and of the
        /// given extension (e.g. ".xml"; compared without case).
        /// </summary>
        public List<ArquivoDTO> ListaArquivos(string origem, IEnumerable<int> idsOrigens, string extensao)
        {
            var ids = idsOrigens.Select(id => (int?)id).ToList();
            return QueryArquivos.Where(a => a.Origem == origem && ids.Contains(a.IdOrigem)).ToList()
                                .Where(a => string.Equals(a.Extensao, extensao, System.StringComparison.OrdinalIgnoreCase))
                                .OrderBy(a => a.IdOrigem).ThenBy(a => a.Id).ToList();
        }

        /// <summary>
        /// The files of these ids, with their content.
        /// </summary>
        public List<ArquivoDTO> ListaArquivos(List<int> ids)
        {
            return QueryArquivos.Where(a => ids.Contains(a.Id)).OrderBy(a => a.Id).ToList();
        }

        /// <summary>
        /// The file with its content, or null.
        /// </summary>
        public ArquivoDTO ConsultaArquivo(int idArquivo)
        {
            return QueryArquivos.Where(a => a.Id == idArquivo).FirstOrDefault();
        }

        /// <summary>
        /// The files of the folder, by name, without their content.
        /// </summary>
        public List<ArquivoDTO> ListaArquivosDaPasta(int idPasta)
        {
            var arquivos = QueryArquivos.Where(a => a.IdPasta == idPasta).OrderBy(a => a.Nome).ThenBy(a => a.Id).ToList();
            arquivos.ForEach(a => a.Conteudo = null);
            return arquivos;
        }
    }
}
