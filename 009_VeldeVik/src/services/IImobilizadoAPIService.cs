/*
 * Declares a REST contract for fixed-asset operations: maintenance records, depreciation, items,
 * hour-meter/odometer history and maintenance costs. Each operation binds an HTTP verb and a URI
 * template to a method that returns an ApiResponseDTO serialized as JSON. Every template starts
 * with a session id segment. GET operations take all their inputs as path segments. POST
 * operations take only the session id from the path and get the request body as a raw Stream,
 * which the implementing class must read and deserialize itself.
 */
using System;
using System.Web;
using System.ServiceModel;
using System.ServiceModel.Web;

using Constants;
using Domain.entity;
using System.IO;
using System.Xml.Serialization;
using VeldeVik.services.protocol;
using DataTransfer.DTO;
using System.ServiceModel.Channels;
using RestSharp;
using DataTransfer;
using DataTransfer.Erros;
using DataTransfer.Integracao;
using DataTransfer.Proxy.API;
using DataTransfer.DTO.IntegracaoImobilizado;
using DataTransfer.Integracao.Imobilizados;
using BusinessObjects.Integracao.ImobilizadoAPI;

namespace VeldeVik.services
{
  [ServiceContract]
  public interface IImobilizadoAPIService
  {
    #region MANUTENCOES_DE_ATIVO_FIXO

    /// <summary>
    /// Listing is bound to POST, so any criteria come in the body stream and the URI carries only
    /// the session id.
    /// </summary>
    [OperationContract]
    [WebInvoke(Method = "POST",
               UriTemplate = "/ManutencoesDeAtivoFixo/Lista/{sessionId}",
               ResponseFormat = WebMessageFormat.Json,
               RequestFormat = WebMessageFormat.Json)]
    ApiResponseDTO ListaManutencoesDeAtivoFixo(string sessionId, Stream inputStream);

    /// <summary>
    /// idManutencao is a string because WCF binds path-segment variables only to string parameters,
    /// so converting it to a number is left to the implementation.
    /// </summary>
    [OperationContract]
    [WebInvoke(Method = "GET",
               UriTemplate = "/ManutencoesDeAtivoFixo/{sessionId}/{idManutencao}",
               ResponseFormat = WebMessageFormat.Json)]
    ApiResponseDTO ConsultaManutencaoDeAtivoFixo(string sessionId, string idManutencao);

    [OperationContract]
    [WebInvoke(Method = "POST",
               UriTemplate = "/ManutencoesDeAtivoFixo/Salva/{sessionId}",
               ResponseFormat = WebMessageFormat.Json,
               RequestFormat = WebMessageFormat.Json)]
    ApiResponseDTO SalvaManutencaoDeAtivoFixo(string sessionId, Stream inputStream);

    /// <summary>
    /// Deletion uses POST rather than DELETE, so what to delete is carried in the body stream.
    /// </summary>
    [OperationContract]
    [WebInvoke(Method = "POST",
               UriTemplate = "/ManutencoesDeAtivoFixo/Exclui/{sessionId}",
               ResponseFormat = WebMessageFormat.Json,
               RequestFormat = WebMessageFormat.Json)]
    ApiResponseDTO ExcluiManutencoesDeAtivoFixo(string sessionId, Stream inputStream);

    #endregion

    #region DEPRECIACOES

    [OperationContract]
    [WebInvoke(Method = "POST",
               UriTemplate = "/Depreciacoes/ListaDepreciacoes/{sessionId}",
               ResponseFormat = WebMessageFormat.Json,
               RequestFormat = WebMessageFormat.Json)]
    ApiResponseDTO ListaDepreciacoes(string sessionId, Stream inputStream);

    #endregion

    #region ITENS_DO_IMOBILIZADO

    /// <summary>
    /// This is the only operation here whose sole input is the session id, with no body and no
    /// other segments.
    /// </summary>
    [OperationContract]
    [WebInvoke(Method = "GET",
               UriTemplate = "/ItensDoImobilizado/ItensProxy/{sessionId}",
               ResponseFormat = WebMessageFormat.Json)]
    ApiResponseDTO ListaItensDoImobilizadoProxy(string sessionId);

    /// <summary>
    /// All four segments are required for the template to match. The three flags arrive as text,
    /// such as "true", and the implementation must parse them.
    /// </summary>
    [OperationContract]
    [WebInvoke(Method = "GET",
               UriTemplate = "/ItensDoImobilizado/Inventario/{sessionId}/{incluirAtivos}/{incluirInativos}/{incluirComponentes}",
               ResponseFormat = WebMessageFormat.Json)]
    ApiResponseDTO ListaItensDoInventario(string sessionId, string incluirAtivos, string incluirInativos, string incluirComponentes);

    [OperationContract]
    [WebInvoke(Method = "POST",
               UriTemplate = "/ItensDoImobilizado/Exclui/{sessionId}",
               ResponseFormat = WebMessageFormat.Json,
               RequestFormat = WebMessageFormat.Json)]
    ApiResponseDTO ExcluiItemDoImobilizado(string sessionId, Stream inputStream);

    /// <summary>
    /// This and the next two save operations share one template shape and differ only in the
    /// literal segment before the session id.
    /// </summary>
    [OperationContract]
    [WebInvoke(Method = "POST",
               UriTemplate = "/ItensDoImobilizado/SalvaTaxaDeValorResidual/{sessionId}",
               ResponseFormat = WebMessageFormat.Json,
               RequestFormat = WebMessageFormat.Json)]
    ApiResponseDTO SalvaTaxaDeValorResidual(string sessionId, Stream inputStream);

    [OperationContract]
    [WebInvoke(Method = "POST",
               UriTemplate = "/ItensDoImobilizado/SalvaContaDebitoDepreciacao/{sessionId}",
               ResponseFormat = WebMessageFormat.Json,
               RequestFormat = WebMessageFormat.Json)]
    ApiResponseDTO SalvaContaDebitoDepreciacao(string sessionId, Stream inputStream);

    [OperationContract]
    [WebInvoke(Method = "POST",
               UriTemplate = "/ItensDoImobilizado/SalvaContaCreditoDepreciacao/{sessionId}",
               ResponseFormat = WebMessageFormat.Json,
               RequestFormat = WebMessageFormat.Json)]
    ApiResponseDTO SalvaContaCreditoDepreciacao(string sessionId, Stream inputStream);

    #endregion

    #region HISTORICO DE HORIMETRO ODOMETRO

    /// <summary>
    /// The item id arrives as a string path segment, like the ids in the other GET operations.
    /// </summary>
    [OperationContract]
    [WebInvoke(Method = "GET",
               UriTemplate = "/HistoricoDeHorimetroOdometro/{sessionId}/{idItemDeImobilizado}",
               ResponseFormat = WebMessageFormat.Json)]
    ApiResponseDTO ConsultaHistoricoDeHorimetroOdometro(string sessionId, string idItemDeImobilizado);

    #endregion

    #region CUSTOS DE MANUTENCAO

    /// <summary>
    /// The analytic cost list takes its criteria from the body stream, the same way the maintenance
    /// list does.
    /// </summary>
    [OperationContract]
    [WebInvoke(Method = "POST",
               UriTemplate = "/CustosDeManutencao/ListaCustosDeManutencaoAnalitico/{sessionId}",
               ResponseFormat = WebMessageFormat.Json,
               RequestFormat = WebMessageFormat.Json)]
    ApiResponseDTO ListaCustosDeManutencaoAnalitico(string sessionId, Stream inputStream);

    /// <summary>
    /// The dates travel as path segments, so an unescaped "/" inside a date, as in "01/02/2024",
    /// would split into extra segments and the template would not match.
    /// </summary>
    [OperationContract]
    [WebInvoke(Method = "GET",
               UriTemplate = "/CustosDeManutencao/Detalhes/{sessionId}/{idItemDeImobilizado}/{idAnoAgricola}/{dataInicial}/{dataFinal}",
               ResponseFormat = WebMessageFormat.Json)]
    ApiResponseDTO ListaDetalhesDasManutencoesDoAtivoFixo(string sessionId,
                                                          string idItemDeImobilizado,
                                                          string idAnoAgricola,
                                                          string dataInicial,
                                                          string dataFinal);

    #endregion

  }
}
