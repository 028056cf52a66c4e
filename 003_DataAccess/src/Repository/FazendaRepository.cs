/*
 * Reads farms from the database as business objects, one at a time by id. A private projection
 * maps each farm row onto FazendaBO, and the lookup filters that projection, so only the matching
 * row is fetched.
 */
using System.Linq;
using Domain.interfaces;
using Domain.PlanejamentoAgricola;

namespace DataAccess.Repository
{
    /// <summary>
    /// Reads farms as business objects.
    /// </summary>
    public class FazendaRepository : RepositoryBase, IFazendaRepository
    {
        private IQueryable<FazendaBO> QueryFazendas
        {
            get
            {
                return Db.GetTable<Domain.entity.Fazenda>().Select(fazenda => new FazendaBO()
                {
                    Id = fazenda.Id,
                    IdEmpresa = fazenda.IdEmpresa,
                    Nome = fazenda.Nome,
                    IdUnidadeDeNegocio = fazenda.IdUnidadeDeNegocio,
                    Ativa = fazenda.Ativa,
                    InscricaoEstadual = fazenda.InscricaoEstadual,
                    TimeStamp = fazenda.TimeStamp
                });
            }
        }

        /// <summary>
        /// Returns null when no farm has this id.
        /// </summary>
        public FazendaBO ConsultaFazenda(int idFazenda)
        {
            // The filter on the projected Id still runs inside the database query, because Id is
            // copied straight from the row.
            return QueryFazendas.FirstOrDefault(f => f.Id == idFazenda);
        }
    }
}
