using DataTransfer.DTO;
using System.IO;
using System.ServiceModel;
using System.ServiceModel.Web;

namespace VeldeVik.services
{
    /// <summary>
    /// Grain operations (freight, intake tickets, loads per plot, product gradings, reception cost
    /// tables, storage costs and contracts, estimated crop costs). Every operation takes the session
    /// id as the first path segment after the route's literal prefix and answers with ApiResponseDTO
    /// serialized as JSON. POST operations read their body as a raw Stream and parse the JSON themselves.
    /// </summary>
    [ServiceContract]
    public interface IGraosAPIService
    {
        /// <summary>
        /// safra is a text segment (the season's name), passed on as it arrives.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "GET", UriTemplate = "/Fretes/{sessionId}/{idAnoAgricola}/{safra}", ResponseFormat = WebMessageFormat.Json)]
        ApiResponseDTO ListaFretes(string sessionId, string idAnoAgricola, string safra);

        /// <summary>
        /// The body is a JSON array of ticket ids, for example [12, 15].
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "/Fretes/Identificados/{sessionId}", ResponseFormat = WebMessageFormat.Json, RequestFormat = WebMessageFormat.Json)]
        ApiResponseDTO ListaFretesIdentificados(string sessionId, Stream inputStream);

        /// <summary>
        /// The body is a RomaneioDeEntradaDTO; Id 0 inserts a ticket, any other value updates that ticket.
        /// The answer's Dados is the ticket's Identificador.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "/Romaneios/SalvaRomaneioDeEntrada/{sessionId}", ResponseFormat = WebMessageFormat.Json, RequestFormat = WebMessageFormat.Json)]
        ApiResponseDTO SalvaRomaneioDeEntrada(string sessionId, Stream inputStream);

        /// <summary>
        /// The body is a DocumentosDeRomaneioDTO; a clash with a stored ticket answers IsSucesso false.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "/Romaneios/VerificaDuplicidades/{sessionId}", ResponseFormat = WebMessageFormat.Json, RequestFormat = WebMessageFormat.Json)]
        ApiResponseDTO VerificaDuplicidadesEmRomaneio(string sessionId, Stream inputStream);

        /// <summary>
        /// The body is the ticket's id.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "/Romaneios/ExcluiRomaneio/{sessionId}", ResponseFormat = WebMessageFormat.Json, RequestFormat = WebMessageFormat.Json)]
        ApiResponseDTO ExcluiRomaneio(string sessionId, Stream inputStream);

        [OperationContract]
        [WebInvoke(Method = "GET", UriTemplate = "/CargasPorLavoura/{sessionId}/{idCultura}/{idAnoAgricola}", ResponseFormat = WebMessageFormat.Json)]
        ApiResponseDTO ListaCargasPorLavoura(string sessionId, string idCultura, string idAnoAgricola);

        /// <summary>
        /// Reads, but the filter (FiltroDeClassificacoesDeProdutosDTO) travels in the body, hence POST.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "/ClassificacoesDeProdutos/Lista/{sessionId}", ResponseFormat = WebMessageFormat.Json, RequestFormat = WebMessageFormat.Json)]
        ApiResponseDTO ListaClassificacoesDeProdutos(string sessionId, Stream inputStream);

        /// <summary>
        /// The body is a ClassificacaoDeProdutoDTO; Id 0 inserts, any other value updates.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "/ClassificacoesDeProdutos/Salva/{sessionId}", ResponseFormat = WebMessageFormat.Json, RequestFormat = WebMessageFormat.Json)]
        ApiResponseDTO SalvaClassificacaoDeProduto(string sessionId, Stream inputStream);

        [OperationContract]
        [WebInvoke(Method = "GET", UriTemplate = "/TabelasDeCustosDeRecepcao/{sessionId}", ResponseFormat = WebMessageFormat.Json)]
        ApiResponseDTO ListaTabelasDeCustosDeRecepcao(string sessionId);

        [OperationContract]
        [WebInvoke(Method = "GET", UriTemplate = "/TabelaDeCustosDeRecepcao/{sessionId}/{idTabela}", ResponseFormat = WebMessageFormat.Json)]
        ApiResponseDTO ConsultaTabelaDeCustosDeRecepcao(string sessionId, string idTabela);

        /// <summary>
        /// The body is a TabelaDeCustosDeRecepcaoDTO with its ranges; Id 0 inserts a table.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "/TabelasDeCustosDeRecepcao/Salva/{sessionId}", ResponseFormat = WebMessageFormat.Json, RequestFormat = WebMessageFormat.Json)]
        ApiResponseDTO SalvaTabelaDeCustosDeRecepcao(string sessionId, Stream inputStream);

        /// <summary>
        /// The body is the table's id.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "/TabelasDeCustosDeRecepcao/Exclui/{sessionId}", ResponseFormat = WebMessageFormat.Json, RequestFormat = WebMessageFormat.Json)]
        ApiResponseDTO ExcluiTabelaDeCustosDeRecepcao(string sessionId, Stream inputStream);

        /// <summary>
        /// The body is a ParametrosCustosDeArmazenagemDTO (contracts, product, first and last fortnight).
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "/CustosDeArmazenagem/Calcula/{sessionId}", ResponseFormat = WebMessageFormat.Json, RequestFormat = WebMessageFormat.Json)]
        ApiResponseDTO CalculaCustosDeArmazenagem(string sessionId, Stream inputStream);

        /// <summary>
        /// Reads, but the filter (FiltroDeCustosDeArmazenagemDTO) travels in the body, hence POST.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "/CustosDeArmazenagem/Lista/{sessionId}", ResponseFormat = WebMessageFormat.Json, RequestFormat = WebMessageFormat.Json)]
        ApiResponseDTO ListaCustosDeArmazenagem(string sessionId, Stream inputStream);

        /// <summary>
        /// The body is a JSON array of storage cost ids.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "/CustosDeArmazenagem/SalvaQuebrasTecnicas/{sessionId}", ResponseFormat = WebMessageFormat.Json, RequestFormat = WebMessageFormat.Json)]
        ApiResponseDTO SalvaQuebrasTecnicas(string sessionId, Stream inputStream);

        /// <summary>
        /// The body is a TransferenciaDeRetencaoDTO (the costs and the storage place they come from).
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "/CustosDeArmazenagem/SalvaTransferenciaDeRetencoes/{sessionId}", ResponseFormat = WebMessageFormat.Json, RequestFormat = WebMessageFormat.Json)]
        ApiResponseDTO SalvaTransferenciaDeRetencoes(string sessionId, Stream inputStream);

        /// <summary>
        /// The body is a JSON array of storage cost ids.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "/CustosDeArmazenagem/ExcluiTransferenciaDeRetencoes/{sessionId}", ResponseFormat = WebMessageFormat.Json, RequestFormat = WebMessageFormat.Json)]
        ApiResponseDTO ExcluiTransferenciaDeRetencoes(string sessionId, Stream inputStream);

        /// <summary>
        /// The body is a JSON array of storage cost ids.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "/CustosDeArmazenagem/EnviaParaFaturamento/{sessionId}", ResponseFormat = WebMessageFormat.Json, RequestFormat = WebMessageFormat.Json)]
        ApiResponseDTO EnviaCustosDeArmazenagemParaFaturamento(string sessionId, Stream inputStream);

        /// <summary>
        /// The body is a JSON array of storage cost ids.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "/CustosDeArmazenagem/RemoveDaFilaDeFaturamento/{sessionId}", ResponseFormat = WebMessageFormat.Json, RequestFormat = WebMessageFormat.Json)]
        ApiResponseDTO RemoveCustosDeArmazenagemDaFilaDeFaturamento(string sessionId, Stream inputStream);

        [OperationContract]
        [WebInvoke(Method = "GET", UriTemplate = "/ContratosDeArmazenagem/{sessionId}", ResponseFormat = WebMessageFormat.Json)]
        ApiResponseDTO ListaContratosDeArmazenagem(string sessionId);

        [OperationContract]
        [WebInvoke(Method = "GET", UriTemplate = "/ContratoDeArmazenagem/{sessionId}/{idContrato}", ResponseFormat = WebMessageFormat.Json)]
        ApiResponseDTO ConsultaContratoDeArmazenagem(string sessionId, string idContrato);

        /// <summary>
        /// The body is a ContratoDeArmazenagemDTO; Id 0 inserts a contract.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "/ContratosDeArmazenagem/Salva/{sessionId}", ResponseFormat = WebMessageFormat.Json, RequestFormat = WebMessageFormat.Json)]
        ApiResponseDTO SalvaContratoDeArmazenagem(string sessionId, Stream inputStream);

        /// <summary>
        /// The body is the contract's id.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "/ContratosDeArmazenagem/Exclui/{sessionId}", ResponseFormat = WebMessageFormat.Json, RequestFormat = WebMessageFormat.Json)]
        ApiResponseDTO ExcluiContratoDeArmazenagem(string sessionId, Stream inputStream);

        /// <summary>
        /// safra is a text segment (the season's name), passed on as it arrives.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "GET", UriTemplate = "/CustosEstimadosDeProdutosAgricolas/{sessionId}/{idAnoAgricola}/{safra}", ResponseFormat = WebMessageFormat.Json)]
        ApiResponseDTO ListaCustosEstimadosDeProdutosAgricolas(string sessionId, string idAnoAgricola, string safra);

        /// <summary>
        /// The body is a list of CustoEstimadoDeProdutoAgricolaDTO of one year and season; only
        /// stored costs are updated.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "/CustosEstimadosDeProdutosAgricolas/Salva/{sessionId}", ResponseFormat = WebMessageFormat.Json, RequestFormat = WebMessageFormat.Json)]
        ApiResponseDTO SalvaCustosEstimadosDeProdutosAgricolas(string sessionId, Stream inputStream);
    }
}
