/*
 * Reads and writes integration settings kept as a single JSON string in the system parameter
 * INTEGRACAO_CTASMART, through a Repositorio instance this class creates itself.
 */
using Domain;
using Newtonsoft.Json;
using Domain.interfaces;
using Domain.BRANELORSmart;
using DataAccess.Context;

namespace DataAccess.Repository
{
    public class ParametrosDeIntegracaoBRANELORSmartRepository : RepositoryBase, IParametrosDeIntegracaoBRANELORSmartRepository
    {
        readonly IRepositorio repositorio = new Repositorio();

        public ParametrosDeIntegracaoBRANELORSmartBO ConsultaParametros()
        {
            var jsonParametros = repositorio.ParametrosDeSistema.ValorDeParametro("INTEGRACAO_CTASMART");
            // A missing, empty or whitespace-only value returns null rather than a default object,
            // so callers must handle null.
            return string.IsNullOrWhiteSpace(jsonParametros) ? null : JsonConvert.DeserializeObject<ParametrosDeIntegracaoBRANELORSmartBO>(jsonParametros);
        }

        public void SalvaParametros(ParametrosDeIntegracaoBRANELORSmartBO parametros)
        {
            var parametro = repositorio.ParametrosDeSistema.ConsultaParametro("INTEGRACAO_CTASMART");
            parametro.Valor = JsonConvert.SerializeObject(parametros);
            repositorio.ParametrosDeSistema.SalvaParametro(parametro);
        }
    }
}
