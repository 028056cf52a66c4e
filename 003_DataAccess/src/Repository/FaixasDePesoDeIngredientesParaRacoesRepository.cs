/*
 * Stores the weight ranges of ration ingredients as JSON in one system parameter: ConsultaFaixas
 * reads and deserializes it, and SalvaFaixas serializes the given ranges and writes them back to
 * that same parameter.
 */
using Domain.interfaces;
using Domain.Racoes;
using Newtonsoft.Json;

namespace DataAccess.Repository
{
    public class FaixasDePesoDeIngredientesParaRacoesRepository : RepositoryBase, IFaixasDePesoDeIngredientesParaRacoesRepository
    {
        private readonly IRepositorio repositorio = new Context.Repositorio();

        public FaixasDePesoDeIngredientesParaRacoesRepository()
        {
        }

        public FaixasDePesoDeIngredientesParaRacoesBO ConsultaFaixas()
        {
            var parametro = repositorio.ParametrosDeSistema.ValorDeParametro("FAIXAS_DE_PESO_DE_INGREDIENTES_PARA_RACOES");

            // A null, empty or whitespace-only value returns null without attempting to
            // deserialize.
            if (!string.IsNullOrWhiteSpace(parametro))
                return JsonConvert.DeserializeObject<FaixasDePesoDeIngredientesParaRacoesBO>(parametro);

            return null;
        }

        public void SalvaFaixas(FaixasDePesoDeIngredientesParaRacoesBO faixas)
        {
            // Updates the existing parameter record instead of creating a new one, replacing its
            // whole value.
            var parametro = repositorio.ParametrosDeSistema.ConsultaParametro("FAIXAS_DE_PESO_DE_INGREDIENTES_PARA_RACOES");

            parametro.Valor = JsonConvert.SerializeObject(faixas);

            repositorio.ParametrosDeSistema.SalvaParametro(parametro);
        }
    }
}
