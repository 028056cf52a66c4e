/*
 * Loads a single municipality, with its federative unit nested as a UnidadeDaFederacaoBO, in one
 * joined query.
 */
using System.Linq;
using DataAccess.Entity;
using Domain.Financeiro;

namespace DataAccess.Repository
{
    /// <summary>
    /// Municipalities with their state, as the addresses of the notes give them.
    /// </summary>
    public class MunicipioRepository : RepositoryBase
    {
        /// <summary>
        /// Returns null when no municipality has this id.
        /// </summary>
        public MunicipioBO Consulta(int idMunicipio)
        {
            // The join is inner, so a municipality whose IdEstado matches no unit also comes back
            // as null, just like an unknown id.
            return (from municipio in Db.GetTable<MunicipioEntity>()
                    join unidade in Db.GetTable<UnidadeDaFederacaoEntity>() on municipio.IdEstado equals unidade.Id
                    where municipio.Id == idMunicipio
                    select new MunicipioBO
                    {
                        Id = municipio.Id,
                        Nome = municipio.Nome,
                        CodigoIBGE = municipio.CodigoIBGE,
                        DescricaoNFSe = municipio.DescricaoNFSe,
                        IdEstado = municipio.IdEstado,
                        Estado = new UnidadeDaFederacaoBO
                        {
                            Id = unidade.Id,
                            Sigla = unidade.Sigla,
                            Nome = unidade.Nome,
                            IdCsrtNFeHomologacao = unidade.IdCsrtNFeHomologacao,
                            IdCsrtNFeProducao = unidade.IdCsrtNFeProducao,
                            CsrtNFeHomologacao = unidade.CsrtNFeHomologacao,
                            CsrtNFeProducao = unidade.CsrtNFeProducao
                        }
                    }).FirstOrDefault();
        }
    }
}
