/*
 * Exposes tax-situation codes as DTOs through a single projected query. On top of that query it
 * offers a list sorted by description and a lookup by id. The entity's IBS/CBS flags are copied
 * one-to-one into DTO properties whose names differ only in letter case.
 */
using System.Collections.Generic;
using System.Linq;
using DataAccess.Entity;
using DataTransfer.DTO;

namespace DataAccess.Reader
{
    public class SituacaoTributariaReader : BasicReader
    {
        /// <summary>
        /// The query is rebuilt on each get and is not run here. Callers can still add filters
        /// before running it.
        /// </summary>
        public IQueryable<SituacaoTributariaDTO> QuerySituacoes
        {
            get
            {
                return Db.GetTable<SituacaoTributariaEntity>()
                    .Select(codigo => new SituacaoTributariaDTO
                    {
                        Id = codigo.Id,
                        TimeStamp = codigo.TimeStamp,
                        Cst = codigo.Cst,
                        Descricao = codigo.Descricao,
                        IsIbsCbs = codigo.IsIBSCBS,
                        IsIbsCbsMono = codigo.IsIBSCBSMono,
                        IsRed = codigo.IsRed,
                        IsDif = codigo.IsDif,
                        IsTransfCred = codigo.IsTransfCred,
                        IsCredPresIBSZFM = codigo.IsCredPresIBSZFM,
                        IsAjusteCompet = codigo.IsAjusteCompet
                    });
            }
        }

        public List<SituacaoTributariaDTO> ListaSituacoesTributarias()
        {
            // Sorts by Descricao rather than by Cst, so the list is alphabetical by description.
            return QuerySituacoes.OrderBy(s => s.Descricao).ToList();
        }

        public SituacaoTributariaDTO ConsultaSituacaoTributaria(int idCodigo)
        {
            // Returns the default value when no tax situation has the given id.
            return QuerySituacoes.Where(codigo => codigo.Id == idCodigo).FirstOrDefault();
        }
    }
}
