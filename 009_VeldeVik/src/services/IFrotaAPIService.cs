using DataTransfer.DTO;
using System.IO;
using System.ServiceModel;
using System.ServiceModel.Web;

namespace VeldeVik.services
{
    /// <summary>
    /// Fleet operations: the Nuntec and BRANELORSmart fuel integrations (event log, manual sync,
    /// parameters), fuel fill-ups and the maintenance agenda. Every operation takes the session id
    /// as the first path segment after the route's literal prefix and answers with ApiResponseDTO
    /// serialized as JSON. POST operations read their body as a raw Stream and parse the JSON themselves.
    /// </summary>
    [ServiceContract]
    public interface IFrotaAPIService
    {
        [OperationContract]
        [WebInvoke(Method = "GET", UriTemplate = "/Nuntec/Eventos/Arvore/{sessionId}", ResponseFormat = WebMessageFormat.Json)]
        ApiResponseDTO ListaArvoreDeEventosNuntec(string sessionId);

        [OperationContract]
        [WebInvoke(Method = "GET", UriTemplate = "/Nuntec/Eventos/{sessionId}/{dataDoEvento}", ResponseFormat = WebMessageFormat.Json)]
        ApiResponseDTO ListaEventosNuntec(string sessionId, string dataDoEvento);

        [OperationContract]
        [WebInvoke(Method = "GET", UriTemplate = "/Nuntec/Evento/{sessionId}/{idEvento}", ResponseFormat = WebMessageFormat.Json)]
        ApiResponseDTO ConsultaEventoNuntec(string sessionId, string idEvento);

        /// <summary>
        /// Runs the Nuntec sync now, even when the integration is inactive; the body is ignored.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "/Nuntec/Sincroniza/{sessionId}", ResponseFormat = WebMessageFormat.Json, RequestFormat = WebMessageFormat.Json)]
        ApiResponseDTO SincronizaNuntec(string sessionId, Stream inputStream);

        [OperationContract]
        [WebInvoke(Method = "GET", UriTemplate = "/Nuntec/Parametros/{sessionId}", ResponseFormat = WebMessageFormat.Json)]
        ApiResponseDTO ConsultaParametrosDeIntegracaoNuntec(string sessionId);

        /// <summary>
        /// The body is a ParametrosDeIntegracaoNuntecDTO.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "/Nuntec/Parametros/Salva/{sessionId}", ResponseFormat = WebMessageFormat.Json, RequestFormat = WebMessageFormat.Json)]
        ApiResponseDTO SalvaParametrosDeIntegracaoNuntec(string sessionId, Stream inputStream);

        [OperationContract]
        [WebInvoke(Method = "GET", UriTemplate = "/BRANELORSmart/Eventos/Arvore/{sessionId}", ResponseFormat = WebMessageFormat.Json)]
        ApiResponseDTO ListaArvoreDeEventosBRANELORSmart(string sessionId);

        [OperationContract]
        [WebInvoke(Method = "GET", UriTemplate = "/BRANELORSmart/Eventos/{sessionId}/{dataDoEvento}", ResponseFormat = WebMessageFormat.Json)]
        ApiResponseDTO ListaEventosBRANELORSmart(string sessionId, string dataDoEvento);

        [OperationContract]
        [WebInvoke(Method = "GET", UriTemplate = "/BRANELORSmart/Evento/{sessionId}/{idEvento}", ResponseFormat = WebMessageFormat.Json)]
        ApiResponseDTO ConsultaEventoBRANELORSmart(string sessionId, string idEvento);

        /// <summary>
        /// Runs the BRANELORSmart sync now; the body is ignored.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "/BRANELORSmart/Sincroniza/{sessionId}", ResponseFormat = WebMessageFormat.Json, RequestFormat = WebMessageFormat.Json)]
        ApiResponseDTO SincronizaBRANELORSmart(string sessionId, Stream inputStream);

        /// <summary>
        /// The body is {"IdAbastecimento": "123", "Motivo": "..."}; the fill-up goes back to PENDENTE
        /// on the BRANELORSmart server.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "/BRANELORSmart/RemoveAbastecimentoDaFila/{sessionId}", ResponseFormat = WebMessageFormat.Json, RequestFormat = WebMessageFormat.Json)]
        ApiResponseDTO RemoveAbastecimentoDaFilaBRANELORSmart(string sessionId, Stream inputStream);

        [OperationContract]
        [WebInvoke(Method = "GET", UriTemplate = "/BRANELORSmart/Parametros/{sessionId}", ResponseFormat = WebMessageFormat.Json)]
        ApiResponseDTO ConsultaParametrosDeIntegracaoBRANELORSmart(string sessionId);

        /// <summary>
        /// The body is a ParametrosDeIntegracaoBRANELORSmartDTO.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "/BRANELORSmart/Parametros/Salva/{sessionId}", ResponseFormat = WebMessageFormat.Json, RequestFormat = WebMessageFormat.Json)]
        ApiResponseDTO SalvaParametrosDeIntegracaoBRANELORSmart(string sessionId, Stream inputStream);

        [OperationContract]
        [WebInvoke(Method = "GET", UriTemplate = "/Abastecimentos/{sessionId}/{dataInicial}/{dataFinal}", ResponseFormat = WebMessageFormat.Json)]
        ApiResponseDTO ListaAbastecimentosDeCombustiveis(string sessionId, string dataInicial, string dataFinal);

        [OperationContract]
        [WebInvoke(Method = "GET", UriTemplate = "/Abastecimento/{sessionId}/{idAbastecimento}", ResponseFormat = WebMessageFormat.Json)]
        ApiResponseDTO ConsultaAbastecimentoDeCombustivel(string sessionId, string idAbastecimento);

        /// <summary>
        /// The body is an AbastecimentoDeCombustivelDTO; Id 0 inserts. The answer's Dados is the saved
        /// DTO with its Id, TimeStamp, CustoMedio and ValorTotal.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "/Abastecimentos/Salva/{sessionId}", ResponseFormat = WebMessageFormat.Json, RequestFormat = WebMessageFormat.Json)]
        ApiResponseDTO SalvaAbastecimentoDeCombustivel(string sessionId, Stream inputStream);

        /// <summary>
        /// The body is the fill-up's id, a bare JSON integer.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "/Abastecimentos/Exclui/{sessionId}", ResponseFormat = WebMessageFormat.Json, RequestFormat = WebMessageFormat.Json)]
        ApiResponseDTO ExcluiAbastecimentoDeCombustivel(string sessionId, Stream inputStream);

        /// <summary>
        /// Reads, but the filter (FiltroDaAgendaDeManutencoesDTO) travels in the body, hence POST.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "/AgendaDeManutencoes/{sessionId}", ResponseFormat = WebMessageFormat.Json, RequestFormat = WebMessageFormat.Json)]
        ApiResponseDTO ConsultaAgendaDeManutencoes(string sessionId, Stream inputStream);
    }
}
