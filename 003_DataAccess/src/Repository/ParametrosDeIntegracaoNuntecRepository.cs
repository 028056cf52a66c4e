using Newtonsoft.Json;
using Domain.interfaces;
using Domain.Nuntec;
using DataAccess.Context;

namespace DataAccess.Repository
{
    /// <summary>
    /// The Nuntec settings, kept as JSON in the system parameter INTEGRACAO_NUNTEC (as the
    /// BRANELORSmart ones are in INTEGRACAO_CTASMART).
    /// </summary>
    public class ParametrosDeIntegracaoNuntecRepository : RepositoryBase, IParametrosDeIntegracaoNuntecRepository
    {
        readonly IRepositorio repositorio = new Repositorio();

        /// <summary>
        /// Null when the parameter is missing or blank.
        /// </summary>
        public ParametrosDeIntegracaoNuntecBO ConsultaParametros()
        {
            var jsonParametros = repositorio.ParametrosDeSistema.ValorDeParametro("INTEGRACAO_NUNTEC");
            return string.IsNullOrWhiteSpace(jsonParametros) ? null : JsonConvert.DeserializeObject<ParametrosDeIntegracaoNuntecBO>(jsonParametros);
        }

        public void SalvaParametros(ParametrosDeIntegracaoNuntecBO parametros)
        {
            var parametro = repositorio.ParametrosDeSistema.ConsultaParametro("INTEGRACAO_NUNTEC");
            parametro.Valor = JsonConvert.SerializeObject(parametros);
            repositorio.ParametrosDeSistema.SalvaParametro(parametro);
            // The sync saves its checkpoint here: the cached values are dropped so that the next
            // read (the next run) finds it.
            Cache.CacheProvider.RecuperaCache(Db.Connection.Database).ParametrosDeSistema = null;
        }
    }
}
