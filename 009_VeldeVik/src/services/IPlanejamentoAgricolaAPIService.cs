using DataTransfer.DTO;
using System.IO;
using System.ServiceModel;
using System.ServiceModel.Web;

namespace VeldeVik.services
{
    /// <summary>
    /// Farm planning (plots, budget sheets, input prices, varieties, agricultural operations).
    /// Every operation takes the session id as the first path segment after the route's literal
    /// prefix and answers with ApiResponseDTO serialized as JSON. POST operations read their body
    /// as a raw Stream and parse the JSON themselves.
    /// </summary>
    [ServiceContract]
    public interface IPlanejamentoAgricolaAPIService
    {
        /// <summary>
        /// The plot's edit screen: the plot (lavoura) with every field the edit form shows.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "GET", UriTemplate = "/Lavouras/EditaLavoura/{sessionId}/{idLavoura}", ResponseFormat = WebMessageFormat.Json)]
        ApiResponseDTO ConsultaEditaLavoura(string sessionId, string idLavoura);

        /// <summary>
        /// The body is an EditaLavouraDTO; IdLavoura 0 inserts a plot, any other value updates that plot.
        /// The answer's Dados is the plot's Identificador.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "/Lavouras/SalvaLavoura/{sessionId}", ResponseFormat = WebMessageFormat.Json, RequestFormat = WebMessageFormat.Json)]
        ApiResponseDTO SalvaLavoura(string sessionId, Stream inputStream);

        [OperationContract]
        [WebInvoke(Method = "GET", UriTemplate = "/Lavouras/DoAnoECultura/{sessionId}/{idAnoAgricola}/{idCultura}", ResponseFormat = WebMessageFormat.Json)]
        ApiResponseDTO ListaLavourasDoAnoECultura(string sessionId, string idAnoAgricola, string idCultura);

        [OperationContract]
        [WebInvoke(Method = "GET", UriTemplate = "/Lavouras/AtivasDaCultura/{sessionId}/{idCultura}", ResponseFormat = WebMessageFormat.Json)]
        ApiResponseDTO ListaLavourasAtivasDaCultura(string sessionId, string idCultura);

        [OperationContract]
        [WebInvoke(Method = "GET", UriTemplate = "/Lavouras/AColherDaCultura/{sessionId}/{idCultura}", ResponseFormat = WebMessageFormat.Json)]
        ApiResponseDTO ListaLavourasAColherDaCultura(string sessionId, string idCultura);

        [OperationContract]
        [WebInvoke(Method = "GET", UriTemplate = "/Lavouras/ParaPesagem/{sessionId}/{idBalanca}", ResponseFormat = WebMessageFormat.Json)]
        ApiResponseDTO ListaLavourasParaPesagem(string sessionId, string idBalanca);

        /// <summary>
        /// Reads, but the filter (FiltroOrcamentoAgricolaDTO) travels in the body, hence POST.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "/OrcamentoAgricola/{sessionId}", ResponseFormat = WebMessageFormat.Json, RequestFormat = WebMessageFormat.Json)]
        ApiResponseDTO ConsultaOrcamentoAgricola(string sessionId, Stream inputStream);

        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "/CustosVariaveis/Lista/{sessionId}", ResponseFormat = WebMessageFormat.Json, RequestFormat = WebMessageFormat.Json)]
        ApiResponseDTO ListaCustosVariaveis(string sessionId, Stream inputStream);

        /// <summary>
        /// The body is the whole sheet (CustosVariaveisDTO) of one account and budget version.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "/CustosVariaveis/Salva/{sessionId}", ResponseFormat = WebMessageFormat.Json, RequestFormat = WebMessageFormat.Json)]
        ApiResponseDTO SalvaCustosVariaveis(string sessionId, Stream inputStream);

        /// <summary>
        /// safra is a text segment (the season's name), passed on as it arrives.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "GET", UriTemplate = "/PrecosParaOrcamento/{sessionId}/{idContaContabil}/{idAnoAgricola}/{safra}", ResponseFormat = WebMessageFormat.Json)]
        ApiResponseDTO ConsultaPrecosParaOrcamento(string sessionId, string idContaContabil, string idAnoAgricola, string safra);

        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "/PrecosParaOrcamento/Salva/{sessionId}", ResponseFormat = WebMessageFormat.Json, RequestFormat = WebMessageFormat.Json)]
        ApiResponseDTO SalvaPrecosParaOrcamento(string sessionId, Stream inputStream);

        [OperationContract]
        [WebInvoke(Method = "GET", UriTemplate = "/Variedades/{sessionId}", ResponseFormat = WebMessageFormat.Json)]
        ApiResponseDTO ListaVariedades(string sessionId);

        [OperationContract]
        [WebInvoke(Method = "GET", UriTemplate = "/Variedades/DaCultura/{sessionId}/{idCultura}", ResponseFormat = WebMessageFormat.Json)]
        ApiResponseDTO ListaVariedadesDaCultura(string sessionId, string idCultura);

        [OperationContract]
        [WebInvoke(Method = "GET", UriTemplate = "/Variedade/{sessionId}/{idVariedade}", ResponseFormat = WebMessageFormat.Json)]
        ApiResponseDTO ConsultaVariedade(string sessionId, string idVariedade);

        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "/Variedades/Salva/{sessionId}", ResponseFormat = WebMessageFormat.Json, RequestFormat = WebMessageFormat.Json)]
        ApiResponseDTO SalvaVariedade(string sessionId, Stream inputStream);

        /// <summary>
        /// The body is a bare JSON integer: the id of the variety to delete.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "/Variedades/Exclui/{sessionId}", ResponseFormat = WebMessageFormat.Json, RequestFormat = WebMessageFormat.Json)]
        ApiResponseDTO ExcluiVariedade(string sessionId, Stream inputStream);

        [OperationContract]
        [WebInvoke(Method = "GET", UriTemplate = "/FasesDasCulturas/{sessionId}", ResponseFormat = WebMessageFormat.Json)]
        ApiResponseDTO ListaFasesDasCulturas(string sessionId);

        [OperationContract]
        [WebInvoke(Method = "GET", UriTemplate = "/OperacoesAgricolas/{sessionId}", ResponseFormat = WebMessageFormat.Json)]
        ApiResponseDTO ListaOperacoesAgricolas(string sessionId);

        [OperationContract]
        [WebInvoke(Method = "GET", UriTemplate = "/OperacaoAgricola/{sessionId}/{idOperacao}", ResponseFormat = WebMessageFormat.Json)]
        ApiResponseDTO ConsultaOperacaoAgricola(string sessionId, string idOperacao);

        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "/OperacoesAgricolas/Salva/{sessionId}", ResponseFormat = WebMessageFormat.Json, RequestFormat = WebMessageFormat.Json)]
        ApiResponseDTO SalvaOperacaoAgricola(string sessionId, Stream inputStream);

        /// <summary>
        /// The body is a bare JSON integer: the id of the operation to delete.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "/OperacoesAgricolas/Exclui/{sessionId}", ResponseFormat = WebMessageFormat.Json, RequestFormat = WebMessageFormat.Json)]
        ApiResponseDTO ExcluiOperacaoAgricola(string sessionId, Stream inputStream);

        [OperationContract]
        [WebInvoke(Method = "GET", UriTemplate = "/AreaPlantadaPorTalhao/{sessionId}/{idAnoAgricola}/{safra}/{idFazenda}", ResponseFormat = WebMessageFormat.Json)]
        ApiResponseDTO ListaAreaPlantadaPorTalhao(string sessionId, string idAnoAgricola, string safra, string idFazenda);

        [OperationContract]
        [WebInvoke(Method = "GET", UriTemplate = "/EtapasDeProducao/{sessionId}", ResponseFormat = WebMessageFormat.Json)]
        ApiResponseDTO ListaEtapasDeProducao(string sessionId);
    }
}
