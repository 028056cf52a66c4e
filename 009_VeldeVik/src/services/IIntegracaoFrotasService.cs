/*
 * Declares a REST contract for a fleet integration. Every operation is a GET whose first path
 * segment is a token. Most operations also take the client CNPJ plus a date range or document
 * identifier as string segments. Lists are returned as JSON. The single file download returns a
 * raw Stream.
 */
using System;
using System.Collections.Generic;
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
using DataTransfer;
using DataTransfer.Erros;
using RestSharp;
using DataTransfer.IntegracaoFrotas;
using DataTransfer.Proxy.FrotasAPI;
using DataTransfer.DTO.IntegracaoFrotas;

namespace VeldeVik.services
{
  [ServiceContract]
  public interface IIntegracaoFrotasService
  {
    #region ORDENS_DE_SERVICOS

    /// <summary>
    /// Serviço retorna à lista de ordens de serviços
    /// GET	http://{dominio}:{porta}/ws/v1/IntegracaoFrotasService.svc/OrdensDeServicos/{token}/{cnpjDoCliente}/{dataInicial}/{dataFinal}
    /// </summary>
    /// <returns>
    /// Retorna à lista de ordens de serviços com cada item de ordem como proximidade, tarefa e apontamento de tempo.
    /// Retorna o código HTTP 500 em caso de erro
    /// </returns>
    [OperationContract]
    [WebInvoke(Method = "GET",
               UriTemplate = "/OrdensDeServicos/{token}/{cnpjDoCliente}/{dataInicial}/{dataFinal}",
               ResponseFormat = WebMessageFormat.Json)]
    List<OrdemDeServicoDTO> OrdensDeServicos(string token, string cnpjDoCliente, string dataInicial, string dataFinal);

    /// <summary>
    /// Uses the same four-segment shape as OrdensDeServicos, but returns one
    /// NotasFiscaisDeEntradaDTO wrapper instead of a list.
    /// </summary>
    [OperationContract]
    [WebInvoke(Method = "GET",
               UriTemplate = "/NotasFiscaisDeEntrada/{token}/{cnpjDoCliente}/{dataInicial}/{dataFinal}",
               ResponseFormat = WebMessageFormat.Json)]
    NotasFiscaisDeEntradaDTO NotasFiscaisDeEntrada(string token, string cnpjDoCliente, string dataInicial, string dataFinal);

    /// <summary>
    /// The OS number is a string segment, so any non-numeric value still matches the template.
    /// </summary>
    [OperationContract]
    [WebInvoke(Method = "GET",
               UriTemplate = "/ArquivosDeOS/{token}/{cnpjDoCliente}/{numeroDaOS}",
               ResponseFormat = WebMessageFormat.Json)]
    List<ArquivoDeOrdemDeServicoFrotasDTO> ListaArquivosDeOS(string token, string cnpjDoCliente, string numeroDaOS);

    /// <summary>
    /// Returning a Stream makes WCF write the bytes as-is, so ResponseFormat does not apply, and
    /// idArquivo presumably comes from a ListaArquivosDeOS entry.
    /// </summary>
    [OperationContract]
    [WebInvoke(Method = "GET",
               UriTemplate = "/ArquivoDeOS/{token}/{idArquivo}",
               ResponseFormat = WebMessageFormat.Json)]
    Stream ConsultaArquivoDeOS(string token, string idArquivo);

    #endregion
  }
}
