/*
 * Reads agricultural operations as DTOs. Both public methods build on one shared query that is
 * ordered by name, so the list comes back alphabetical and the single lookup reuses the same
 * projection.
 */
using System.Collections.Generic;
using System.Linq;
using DataAccess.Entity;
using DataTransfer.DTO;

namespace DataAccess.Reader
{
    public class OperacaoAgricolaReader : BasicReader
    {
        /// <summary>
        /// This query is deferred: each get builds a new, unexecuted query, and it runs only when a
        /// caller enumerates it.
        /// </summary>
        IQueryable<OperacaoAgricolaDTO> QueryOperacoes
        {
            get
            {
                return (from operacao in Db.GetTable<OperacaoAgricolaEntity>()
                        orderby operacao.Nome
                        select new OperacaoAgricolaDTO()
                        {
                            Ativa = operacao.Ativa,
                            Id = operacao.Id,
                            IdUnidadeDeMedida = operacao.IdUnidadeDeMedida,
                            Nome = operacao.Nome,
                            TimeStamp = operacao.TimeStamp
                        });
            }
        }

        public List<OperacaoAgricolaDTO> ListaOperacoes()
        {
            return QueryOperacoes.ToList();
        }

        /// <summary>
        /// Null when no operation has the id.
        /// </summary>
        public OperacaoAgricolaDTO ConsultaOperacao(int idOperacao)
        {
            // The filter is applied on the projected Id, which maps operacao.Id, so the query
            // provider can still translate it into the database query.
            return QueryOperacoes.Where(o => o.Id == idOperacao).FirstOrDefault();
        }
    }
}
