using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Domain.Racoes
{
    /// <summary>
    /// The weight bands of the feed ingredients, kept as JSON in the system parameter
    /// FAIXAS_DE_PESO_DE_INGREDIENTES_PARA_RACOES. No code here reads a band: the repository only
    /// reads and writes the parameter, so the bands are carried as the JSON properties they were
    /// stored with and written back unchanged.
    /// </summary>
    public class FaixasDePesoDeIngredientesParaRacoesBO : BasicBO
    {
        [JsonExtensionData]
        public IDictionary<string, JToken> Faixas { get; set; } = new Dictionary<string, JToken>();
    }
}
