/*
 * Lists all release bulletins for one user, newest publication first, and flags each one that this
 * user has a view record for.
 */
using System.Collections.Generic;
using System.Linq;
using DataAccess.Entity;
using DataTransfer.DTO;

namespace DataAccess.Reader
{
    public class BoletimDeVersaoReader : BasicReader
    {
        /// <summary>
        /// Every bulletin, newest first, marked when the user has seen it.
        /// </summary>
        public List<BoletimDeVersaoDTO> ListaBoletins(int idUsuario)
        {
            // Kept as a query rather than a list, so the Contains below is evaluated as part of
            // the bulletin query.
            var vistos = Db.GetTable<VisualizacaoDeBoletimDeVersaoEntity>().Where(v => v.IdUsuario == idUsuario).Select(v => v.IdBoletimDeVersao);
            return Db.GetTable<BoletimDeVersaoEntity>().Cast<BoletimDeVersaoEntity>().OrderByDescending(b => b.DataDePublicacao).ThenByDescending(b => b.Id)
                .Select(b => new BoletimDeVersaoDTO { Id = b.Id, Versao = b.Versao, DataDePublicacao = b.DataDePublicacao, Titulo = b.Titulo, Texto = b.Texto, IsVisualizado = vistos.Contains(b.Id) })
                .ToList();
        }
    }
}
