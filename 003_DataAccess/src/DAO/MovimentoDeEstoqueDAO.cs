using System.Linq;
using Domain.entity;

namespace DataAccess.DAO
{
    /// <summary>
    /// Stock movements as rows, for the callers that work on the entity itself.
    /// </summary>
    public class MovimentoDeEstoqueDAO : DAO<MovimentoDeEstoque>
    {
        /// <summary>
        /// The first movement made by the document, or null.
        /// </summary>
        public MovimentoDeEstoque Consulta(string origem, int idOrigem)
        {
            return db.GetTable<MovimentoDeEstoque>().Where(m => m.Origem == origem && m.IdOrigem == idOrigem).OrderBy(m => m.Id).FirstOrDefault();
        }

        public void Exclui(MovimentoDeEstoque movimento)
        {
            Delete(new[] { movimento });
        }
    }
}
