/*
 * Projects the plot table into TalhaoBO and looks up one plot by id.
 */
using System.Linq;
using Domain.interfaces;
using Domain.PlanejamentoAgricola;

namespace DataAccess.Repository
{
    /// <summary>
    /// Reads plots as business objects.
    /// </summary>
    public class TalhaoRepository : RepositoryBase, ITalhaoRepository
    {
        /// <summary>
        /// Deferred, so ConsultaTalhao's filter and FirstOrDefault run as a single SQL query.
        /// </summary>
        private IQueryable<TalhaoBO> QueryTalhoes
        {
            get
            {
                return Db.GetTable<Domain.entity.Talhao>().Select(talhao => new TalhaoBO()
                {
                    Id = talhao.Id,
                    IdAnoAgricola = talhao.IdAnoAgricola,
                    IdFazenda = talhao.IdFazenda,
                    Codigo = talhao.Codigo,
                    Nome = talhao.Nome,
                    AreaUtil = talhao.AreaUtil,
                    TeorDeArgila = talhao.TeorDeArgila,
                    TimeStamp = talhao.TimeStamp
                });
            }
        }

        /// <summary>
        /// Returns null when no plot has this id.
        /// </summary>
        public TalhaoBO ConsultaTalhao(int idTalhao)
        {
            return QueryTalhoes.FirstOrDefault(t => t.Id == idTalhao);
        }
    }
}
