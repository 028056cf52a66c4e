/*
 * Reads state tax registrations with their address and municipality. They come either from the
 * database on each call or from an in-memory dictionary filled by CriaPool. The public query maps
 * the flat address columns onto a nested EnderecoBO but does not fill the municipality.
 * carregaMunicipio fills it in afterwards through a municipality repository, both for the pool and
 * for single lookups.
 */
using System.Collections.Generic;
using System.Linq;
using DataAccess.Entity;
using Domain.interfaces;
using Domain.Vendas;

namespace DataAccess.Repository
{
    /// <summary>
    /// The state tax registrations of the companies.
    /// </summary>
    public class InscricaoEstadualRepository : RepositoryBase, IInscricaoEstadualRepository
    {
        /// <summary>
        /// Null until CriaPool is called; while null, Consulta reads from the database.
        /// </summary>
        private Dictionary<int, InscricaoEstadualBO> pool;

        public IQueryable<InscricaoEstadualBO> QueryInscricoes
        {
            get
            {
                // This public query does not fill Endereco.Municipio; callers that use it directly
                // get only IdMunicipio.
                return from inscricao in Db.GetTable<InscricaoEstadualEntity>()
                       select new InscricaoEstadualBO
                       {
                           Id = inscricao.Id,
                           TimeStamp = inscricao.TimeStamp,
                           IdEmpresa = inscricao.IdEmpresa,
                           Nome = inscricao.Nome,
                           Numero = inscricao.Numero,
                           Ativa = inscricao.Ativa,
                           IsEmissaoDeNFeHabilitada = inscricao.IsEmissaoDeNFeHabilitada,
                           IsNumeracaoAutomatica = inscricao.IsNumeracaoAutomatica,
                           IsNumeracaoAutomaticaMDFe = inscricao.IsNumeracaoAutomaticaMDFe,
                           IsNumeracaoAutomaticaCTe = inscricao.IsNumeracaoAutomaticaCTe,
                           AmbienteNFe = inscricao.AmbienteNFe,
                           ModoNFe = inscricao.ModoNFe,
                           DataEHoraContingencia = inscricao.DataEHoraContingencia,
                           Endereco = new EnderecoBO
                           {
                               Logradouro = inscricao.Logradouro,
                               Numero = inscricao.NumeroDoEndereco,
                               Complemento = inscricao.Complemento,
                               Bairro = inscricao.Bairro,
                               Cep = inscricao.Cep,
                               IdMunicipio = inscricao.IdMunicipio
                           }
                       };
            }
        }

        /// <summary>
        /// Loads every registration; afterwards Consulta answers from this snapshot only.
        /// </summary>
        public void CriaPool()
        {
            // ToList runs the query first, so the municipality lookups happen in memory, one for
            // each registration that has a municipality id.
            pool = QueryInscricoes.ToList().Select(carregaMunicipio).ToDictionary(i => i.Id);
        }

        /// <summary>
        /// Returns null when no registration has this id.
        /// </summary>
        public InscricaoEstadualBO Consulta(int idInscricaoEstadual)
        {
            if (pool != null)
                return pool.TryGetValue(idInscricaoEstadual, out var inscricao) ? inscricao : null;
            var consultada = QueryInscricoes.FirstOrDefault(i => i.Id == idInscricaoEstadual);
            // A single lookup costs the registration query plus one more lookup when a
            // municipality is set.
            return consultada == null ? null : carregaMunicipio(consultada);
        }

        private InscricaoEstadualBO carregaMunicipio(InscricaoEstadualBO inscricao)
        {
            // A registration without a municipality id is returned unchanged. The same object is
            // modified and returned, so this works inside Select.
            if (inscricao.Endereco.IdMunicipio.HasValue)
                inscricao.Endereco.Municipio = new MunicipioRepository().Consulta(inscricao.Endereco.IdMunicipio.Value);
            return inscricao;
        }
    }
}
