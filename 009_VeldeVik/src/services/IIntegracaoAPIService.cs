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
using RestSharp;
using BusinessObjects.Integracao.OrcadoRealizado;
using DataTransfer;
using DataTransfer.Erros;
using DataTransfer.Integracao;

namespace VeldeVik.services
{
  /// <summary>
  /// Every operation here is addressed by WCF Web HTTP through its UriTemplate, so two operations
  /// must never share the same template and verb; route path segments are always strings, so dates
  /// and numbers arrive unparsed and the implementation must convert and validate them.
  /// </summary>
  [ServiceContract]
  public interface IIntegracaoAPIService
  {
    #region ORIGENS DE DADOS

    /// <summary>
    /// Serviço que retorna à lista de origens de dados de integração.
    /// GET	http://{dominio}:{porta}/ws/v1/IntegracaoAPI.svc/OrigensDeIntegracao/{sessionId}
    /// </summary>
    /// <returns>
    /// Retorna um ApiResponseDTO, com a lista de origens de dados no atributo Dados
    /// Retorna o código HTTP 500 em caso de erro
    /// </returns>
    [OperationContract]
    [WebInvoke(Method = "GET",
               UriTemplate = "/OrigensDeIntegracao/{sessionId}",
               ResponseFormat = WebMessageFormat.Json)]
    ApiResponseDTO ListaOrigensDeIntegracao(string sessionId);

    #endregion

    #region PERFIS_DE_USUARIOS

    /// <summary>
    /// Serviço que retorna à lista de perfis de usuários.
    /// GET	http://{dominio}:{porta}/ws/v1/IntegracaoAPI.svc/PerfisDeUsuarios/{token}
    /// </summary>
    /// <param name="token">Token para criptografia dos dados na resposta do endpoint</param>
    /// <returns>
    /// Retorna um ApiResponseDTO, com a lista de perfis de usuários no atributo Dados
    /// Retorna o código HTTP 500 em caso de erro
    /// </returns>
    [OperationContract]
    [WebInvoke(Method = "GET",
               UriTemplate = "/PerfisDeUsuarios/{token}",
               ResponseFormat = WebMessageFormat.Json)]
    ApiResponseDTO ListaPerfisDeUsuarios(string token);

    #endregion

    #region BI DESPESAS_DE_LAVOURAS

    /// <summary>
    /// Serviço que retorna à lista de despesas de lavouras.
    /// GET	http://{dominio}:{porta}/ws/v1/IntegracaoAPI.svc/BI/Despesas/{token}
    /// </summary>
    /// <param name="token">Token para criptografia dos dados na resposta do endpoint</param>
    /// <returns>
    /// Retorna um ApiResponseDTO, com a lista de despesas de lavouras no atributo Dados
    /// Retorna o código HTTP 500 em caso de erro
    /// </returns>
    [OperationContract]
    [WebInvoke(Method = "GET",
               UriTemplate = "/BI/Despesas/{token}",
               ResponseFormat = WebMessageFormat.Json)]
    ApiResponseDTO ListaDespesas(string token);

    #endregion

    #region BALANÇOS_DE_LAVOURAS

    /// <summary>
    /// Serviço retorna à lista de balanços de lavouras para um ano agrícola selecionado.
    /// GET	http://{dominio}:{porta}/ws/v1/IntegracaoAPI.svc/BI/BalancosDeLavouras/{token}
    /// </summary>
    /// <param name="token">Token para criptografia dos dados na resposta do endpoint</param>
    /// <returns>
    /// Retorna um ApiResponseDTO, com a lista de balanços de lavouras no atributo Dados
    /// Retorna o código HTTP 500 em caso de erro
    /// </returns>
    [OperationContract]
    [WebInvoke(Method = "GET",
               UriTemplate = "/BI/BalancosDeLavouras/{token}",
               ResponseFormat = WebMessageFormat.Json)]
    ApiResponseDTO ListaBalancosDeLavourasJson(string token);

    /// <summary>
    /// Serviço retorna um stream da lista de balanços de lavouras para um ano agrícola selecionado.
    /// </summary>
    [OperationContract]
    [WebInvoke(Method = "GET",
               UriTemplate = "/BalancosDeLavouras/{token}",
               ResponseFormat = WebMessageFormat.Json)]
    Stream ListaBalancosDeLavouras(string token);

    #endregion

    #region CONTAS_A_PAGAR

    /// <summary>
    /// Serviço retorna à lista de contas a pagar relacionadas a notas fiscais de entrada
    /// GET	http://{dominio}:{porta}/ws/v1/IntegracaoAPI.svc/ContasAPagar/{token}
    /// </summary>
    /// <param name="token">Token para criptografia dos dados na resposta do endpoint</param>
    /// <returns>
    /// Retorna à lista de contas a pagar
    /// Retorna o código HTTP 500 em caso de erro
    /// </returns>
    [OperationContract]
    [WebInvoke(Method = "GET",
               UriTemplate = "/ContasAPagar/{token}",
               ResponseFormat = WebMessageFormat.Json)]
    List<ContaAPagarIntegracaoDTO> ListaContasAPagar(string token);

    #endregion

    #region ITENS_DO_IMOBILIZADO

    /// <summary>
    /// Serviço retorna à lista dos itens do imobilizado
    /// GET	http://{dominio}:{porta}/ws/v1/IntegracaoAPI.svc/ItensDoImobilizado/{token}
    /// </summary>
    /// <param name="token">Token para criptografia dos dados na resposta do endpoint</param>
    /// <returns>
    /// Retorna à lista de itens do imobilizado
    /// Retorna o código HTTP 500 em caso de erro
    /// </returns>
    [OperationContract]
    [WebInvoke(Method = "GET",
               UriTemplate = "/ItensDoImobilizado/{token}",
               ResponseFormat = WebMessageFormat.Json)]
    List<ItemDeImobilizadoIntegracaoDTO> ListaItensDoImobilizado(string token);

    #endregion

    #region ABASTECIMENTOS_DE_COMBUSTIVEIS

    /// <summary>
    /// Serviço retorna à lista dos abastecimentos de combustíveis em um período.
    /// GET	http://{dominio}:{porta}/ws/v1/IntegracaoAPI.svc/AbastecimentosDeCombustivel/{token}/{dataInicial}/{dataFinal}
    /// </summary>
    /// <param name="token">Token para criptografia dos dados na resposta do endpoint</param>
    /// <returns>
    /// Retorna à lista de abastecimentos de combustíveis
    /// Retorna o código HTTP 500 em caso de erro
    /// </returns>
    [OperationContract]
    [WebInvoke(Method = "GET",
               UriTemplate = "/AbastecimentosDeCombustivel/{token}/{dataInicial}/{dataFinal}",
               ResponseFormat = WebMessageFormat.Json)]
    List<AbastecimentoDeCombustivelIntegracaoDTO> ListaAbastecimentosDeCombustivel(string token, string dataInicial, string dataFinal);

    #endregion

    #region ESTOQUES

    /// <summary>
    /// Serviço retorna à lista de estoques.
    /// GET	http://{dominio}:{porta}/ws/v1/IntegracaoAPI.svc/Estoques/{token}
    /// </summary>
    /// <param name="token">Token para criptografia dos dados na resposta do endpoint</param>
    /// <returns>
    /// Retorna à lista de estoques
    /// Retorna o código HTTP 500 em caso de erro
    /// </returns>
    [OperationContract]
    [WebInvoke(Method = "GET",
               UriTemplate = "/Estoques/{token}",
               ResponseFormat = WebMessageFormat.Json)]
    List<EstoqueIntegracaoDTO> ListaEstoques(string token);

    /// <summary>
    /// Spare parts stock has its own route but returns the same EstoqueIntegracaoDTO shape as the
    /// general stock list, so a change to that DTO alters both responses.
    /// </summary>
    [OperationContract]
    [WebInvoke(Method = "GET",
               UriTemplate = "/EstoquesDePecas/{token}",
               ResponseFormat = WebMessageFormat.Json)]
    List<EstoqueIntegracaoDTO> ListaEstoquesDePecas(string token);

    /// <summary>
    /// The period bounds come as raw path strings; a date format containing slashes would split
    /// into extra segments and fail to match this template.
    /// </summary>
    [OperationContract]
    [WebInvoke(Method = "GET",
               UriTemplate = "/MovimentosDeEstoque/{token}/{dataInicial}/{dataFinal}",
               ResponseFormat = WebMessageFormat.Json)]
    List<MovimentoDeEstoqueIntegracaoDTO> ListaMovimentosDeEstoque(string token, string dataInicial, string dataFinal);

    #endregion

    #region EMPRESAS

    /// <summary>
    /// Serviço retorna à lista de empresas.
    /// GET	http://{dominio}:{porta}/ws/v1/IntegracaoAPI.svc/Empresas/{token}
    /// </summary>
    /// <param name="token">Token para criptografia dos dados na resposta do endpoint</param>
    /// <returns>
    /// Retorna à lista de empresas
    /// Retorna o código HTTP 500 em caso de erro
    /// </returns>
    [OperationContract]
    [WebInvoke(Method = "GET",
               UriTemplate = "/Empresas/{token}",
               ResponseFormat = WebMessageFormat.Json)]
    List<EmpresaIntegracaoDTO> ListaEmpresas(string token);

    #endregion

    #region FORNECEDORES

    /// <summary>
    /// Serviço retorna à lista de fornecedores ativos.
    /// GET	http://{dominio}:{porta}/ws/v1/IntegracaoAPI.svc/FornecedoresAtivos/{token}
    /// </summary>
    /// <param name="token">Token para criptografia dos dados na resposta do endpoint</param>
    /// <returns>
    /// Retorna à lista de fornecedores ativos
    /// Retorna o código HTTP 500 em caso de erro
    /// </returns>
    [OperationContract]
    [WebInvoke(Method = "GET",
               UriTemplate = "/FornecedoresAtivos/{token}",
               ResponseFormat = WebMessageFormat.Json)]
    List<FornecedorIntegracaoDTO> ListaFornecedoresAtivos(string token);

    #endregion

    #region ITENS_DE_ESTOQUES

    /// <summary>
    /// Serviço retorna à lista de itens de estoques ativos.
    /// GET	http://{dominio}:{porta}/ws/v1/IntegracaoAPI.svc/ItensDeEstoqueAtivos/{token}
    /// </summary>
    /// <param name="token">Token para criptografia dos dados na resposta do endpoint</param>
    /// <returns>
    /// Retorna à lista de itens de estoques
    /// Retorna o código HTTP 500 em caso de erro
    /// </returns>
    [OperationContract]
    [WebInvoke(Method = "GET",
               UriTemplate = "/ItensDeEstoqueAtivos/{token}",
               ResponseFormat = WebMessageFormat.Json)]
    List<ItemDeEstoqueIntegracaoDTO> ListaItensDeEstoqueAtivos(string token);

    #endregion

    #region UNIDADES_DE_MEDIDA

    /// <summary>
    /// Serviço retorna à lista de unidades de medida ativas.
    /// GET	http://{dominio}:{porta}/ws/v1/IntegracaoAPI.svc/UnidadesDeMedidaAtivas/{token}
    /// </summary>
    /// <param name="token">Token para criptografia dos dados na resposta do endpoint</param>
    /// <returns>
    /// Retorna à lista de unidades de medida
    /// Retorna o código HTTP 500 em caso de erro
    /// </returns>
    [OperationContract]
    [WebInvoke(Method = "GET",
               UriTemplate = "/UnidadesDeMedidaAtivas/{token}",
               ResponseFormat = WebMessageFormat.Json)]
    List<UnidadeDeMedidaIntegracaoDTO> ListaUnidadesDeMedidaAtivas(string token);

    #endregion

    #region CULTURAS

    /// <summary>
    /// Serviço retorna à lista de culturas.
    /// GET	http://{dominio}:{porta}/ws/v1/IntegracaoAPI.svc/Culturas/{token}
    /// </summary>
    /// <param name="token">Token para criptografia dos dados na resposta do endpoint</param>
    /// <returns>
    /// Retorna à lista de culturas
    /// Retorna o código HTTP 500 em caso de erro
    /// </returns>
    [OperationContract]
    [WebInvoke(Method = "GET",
               UriTemplate = "/Culturas/{token}",
               ResponseFormat = WebMessageFormat.Json)]
    List<CulturaIntegracaoDTO> ListaCulturas(string token);

    #endregion

    #region CENTROS_DE_INVESTIMENTOS

    /// <summary>
    /// Serviço retorna à lista de centros de investimentos ativos.
    /// GET	http://{dominio}:{porta}/ws/v1/IntegracaoAPI.svc/CentrosDeInvestimentosAtivos/{token}
    /// </summary>
    /// <param name="token">Token para criptografia dos dados na resposta do endpoint</param>
    /// <returns>
    /// Retorna à lista de centros de investimentos
    /// Retorna o código HTTP 500 em caso de erro
    /// </returns>
    [OperationContract]
    [WebInvoke(Method = "GET",
               UriTemplate = "/CentrosDeInvestimentosAtivos/{token}",
               ResponseFormat = WebMessageFormat.Json)]
    List<CentroDeInvestimentoIntegracaoDTO> ListaCentrosDeInvestimentosAtivos(string token);

    #endregion

    #region INCRICOES_ESTADUAIS

    /// <summary>
    /// Serviço retorna à lista de incrições estaduais ativas.
    /// GET	http://{dominio}:{porta}/ws/v1/IntegracaoAPI.svc/InscricoesEstaduaisAtivas/{token}
    /// </summary>
    /// <param name="token">Token para criptografia dos dados na resposta do endpoint</param>
    /// <returns>
    /// Retorna à lista de incrições estaduais
    /// Retorna o código HTTP 500 em caso de erro
    /// </returns>
    [OperationContract]
    [WebInvoke(Method = "GET",
               UriTemplate = "/InscricoesEstaduaisAtivas/{token}",
               ResponseFormat = WebMessageFormat.Json)]
    List<InscricaoEstadualIntegracaoDTO> ListaInscricoesEstaduaisAtivas(string token);

    #endregion

    #region PARCELAS_DE_FINANCIAMENTO

    /// <summary>
    /// Servço retorna à lista de parcelas de financiamentos ativos com saldo devedor.
    /// GET	http://{dominio}:{porta}/ws/v1/IntegracaoAPI.svc/ParcelasDeFinanciamentos/{token}
    /// </summary>
    /// <param name="token">Token para criptografia dos dados na resposta do endpoint</param>
    /// <returns>
    /// Retorna um stream com a lista de parcelas de financiamentos
    /// Retorna o código HTTP 500 em caso de erro
    /// </returns>
    [OperationContract]
    [WebInvoke(Method = "GET",
               UriTemplate = "/ParcelasDeFinanciamentos/{token}",
               ResponseFormat = WebMessageFormat.Json)]
    Stream ListaParcelasDeFinanciamentos(string token);

    #endregion

    #region ORCADO_REALIZADO

    /// <summary>
    /// Serviço retorna à lista de balanços comparativos em relação a um orçamento
    /// GET	http://{dominio}:{porta}/ws/v1/IntegracaoAPI.svc/OrcadoRealizado/{token}/{numeroOrcamento}/{versaoOrcamento}
    /// </summary>
    /// <param name="token">Token para criptografia dos dados na resposta do endpoint</param>
    /// <param name="numeroOrcamento">Número do orçamento</param>
    /// <param name="versaoOrcamento">Versão do orçamento</param>
    [OperationContract]
    [WebInvoke(Method = "GET",
               UriTemplate = "/OrcadoRealizado/{token}/{numeroOrcamento}/{versaoOrcamento}",
               ResponseFormat = WebMessageFormat.Json)]
    Stream ListaOrcadoRealizado(string token, string numeroOrcamento, string versaoOrcamento);

    #endregion

    #region LAÇAMENTOS_CONTABEIS

    /// <summary>
    /// Serviço retorna à lista de lançamentos contábeis
    /// GET	http://{dominio}:{porta}/ws/v1/IntegracaoAPI.svc/LancamentosContabeis/{token}
    /// </summary>
    /// <param name="token">Token para criptografia dos dados na resposta do endpoint</param>
    [OperationContract]
    [WebInvoke(Method = "GET",
               UriTemplate = "/LancamentosContabeis/{token}",
               ResponseFormat = WebMessageFormat.Json)]
    Stream ListaLancamentosContabeis(string token);

    /// <summary>
    /// Serviço retorna à lista de lançamentos contábeis em um período
    /// GET	http://{dominio}:{porta}/ws/v1/IntegracaoAPI.svc/LancamentosContabeisDoPeriodo/{token}/{dataInicial}/{dataFinal}
    /// </summary>
    /// <param name="token">Token para criptografia dos dados na resposta do endpoint</param>
    [OperationContract]
    [WebInvoke(Method = "GET",
               UriTemplate = "/LancamentosContabeisDoPeriodo/{token}/{dataInicial}/{dataFinal}",
               ResponseFormat = WebMessageFormat.Json)]
    Stream ListaLancamentosContabeisDoPeriodo(string token, string dataInicial, string dataFinal);

    #endregion

    #region CUSTOS_AGRICOLAS

    /// <summary>
    /// Returning Stream bypasses the JSON serializer declared in ResponseFormat, so the
    /// implementation writes the body itself and also chooses its content type.
    /// </summary>
    [OperationContract]
    [WebInvoke(Method = "GET",
               UriTemplate = "/CustosAgricolasPorEtapa/{token}",
               ResponseFormat = WebMessageFormat.Json)]
    Stream ListaCustosAgricolasPorEtapa(string token);

    #endregion

    #region CUSTOS_DE_PACKING

    /// <summary>
    /// Serviço retorna à lista da produção da unidade de packing
    /// GET	http://{dominio}:{porta}/ws/v1/IntegracaoAPI.svc/ProducaoPacking/{token}
    /// </summary>
    /// <param name="token">Token para criptografia dos dados na resposta do endpoint</param>
    [OperationContract]
    [WebInvoke(Method = "GET",
               UriTemplate = "/ProducaoPacking/{token}",
               ResponseFormat = WebMessageFormat.Json)]
    Stream ListaProducaoPacking(string token);

    /// <summary>
    /// Both dates are path segments taken as text, so the caller must send a format that has no
    /// slash and that the implementation can parse.
    /// </summary>
    [OperationContract]
    [WebInvoke(Method = "GET",
               UriTemplate = "/EntradasDeMateriaPrimaPacking/{token}/{dataInicial}/{dataFinal}",
               ResponseFormat = WebMessageFormat.Json)]
    Stream ListaEntradasDeMateriaPrimaPacking(string token, string dataInicial, string dataFinal);

    /// <summary>
    /// Same route shape and date rules as the raw material entries just above; only the path prefix
    /// tells the two apart.
    /// </summary>
    [OperationContract]
    [WebInvoke(Method = "GET",
               UriTemplate = "/DescartesDeMateriaPrimaPacking/{token}/{dataInicial}/{dataFinal}",
               ResponseFormat = WebMessageFormat.Json)]
    Stream ListaDescartesDeMateriaPrimaPacking(string token, string dataInicial, string dataFinal);

    #endregion

    #region PRODUCAO_PACKING

    /// <summary>
    /// Serviço retorna à lista da produção da unidade de packing em um período
    /// GET	http://{dominio}:{porta}/ws/v1/IntegracaoAPI.svc/ProducaoPacking/{token}/{dataInicial}/{dataFinal}
    /// </summary>
    /// <param name="token">Token para criptografia dos dados na resposta do endpoint</param>
    [OperationContract]
    [WebInvoke(Method = "GET",
               UriTemplate = "/ProducaoPacking/{token}/{dataInicial}/{dataFinal}",
               ResponseFormat = WebMessageFormat.Json)]
    Stream ListaProducaoPackingDoPeriodo(string token, string dataInicial, string dataFinal);

    #endregion

    #region FOLHAS_DE_SERVICOS

    /// <summary>
    /// Serviço retorna sumário das folhas de serviços fechadas em todas empresas
    /// GET	http://{dominio}:{porta}/ws/v1/IntegracaoAPI.svc/SumarioFolhasDeServicos/{token}
    /// </summary>
    /// <param name="token">Token para criptografia dos dados na resposta do endpoint</param>
    [OperationContract]
    [WebInvoke(Method = "GET",
               UriTemplate = "/SumarioFolhasDeServicos/{token}",
               ResponseFormat = WebMessageFormat.Json)]
    Stream ListaSumarioFolhasDeServicos(string token);

    #endregion

    #region NOTAS_FISCAIS_DE_ENTRADA

    /// <summary>
    /// A Stream body parameter makes WCF hand over the raw request body without deserializing it,
    /// so the JSON is parsed inside the implementation and RequestFormat has no effect on it.
    /// </summary>
    [OperationContract]
    [WebInvoke(Method = "POST",
               UriTemplate = "/NotasFiscaisDeEntrada/SalvaNota/{token}",
               RequestFormat = WebMessageFormat.Json,
               ResponseFormat = WebMessageFormat.Json)]
    ApiResponseDTO SalvaNotaFiscalDeEntrada(string token, Stream inputStream);

    #endregion

    #region ORDENS_DE_COMPRAS

    /// <summary>
    /// Unlike the invoice endpoint, the body is bound straight to the request DTO by the JSON
    /// serializer, so renaming a DTO member changes the field names that callers must post.
    /// </summary>
    [OperationContract]
    [WebInvoke(Method = "POST",
               UriTemplate = "/OrdensDeCompras/SalvaOrdem/{token}",
               RequestFormat = WebMessageFormat.Json,
               ResponseFormat = WebMessageFormat.Json)]
    OrdemDeCompraIntegracaoResponseDTO SalvaOrdemDeCompra(string token, OrdemDeCompraIntegracaoRequestDTO ordemDTO);

    /// <summary>
    /// The installments are posted on a route of their own, apart from the order itself, and each
    /// is bound by the JSON serializer to its own request DTO.
    /// </summary>
    [OperationContract]
    [WebInvoke(Method = "POST",
               UriTemplate = "/OrdensDeCompras/SalvaParcelas/{token}",
               RequestFormat = WebMessageFormat.Json,
               ResponseFormat = WebMessageFormat.Json)]
    ParcelasDeOrdemDeCompraIntegracaoResponseDTO SalvaParcelasDeOrdemDeCompra(string token, ParcelasDeOrdemDeCompraIntegracaoRequestDTO parcelasDTO);

    #endregion

    #region RETIRADAS_DE_MATERIAIS

    /// <summary>
    /// The body is bound to the request DTO, so a JSON body that does not match the DTO fails
    /// before the implementation is reached.
    /// </summary>
    [OperationContract]
    [WebInvoke(Method = "POST",
               UriTemplate = "/RetiradasDeMateriais/SalvaRetirada/{token}",
               RequestFormat = WebMessageFormat.Json,
               ResponseFormat = WebMessageFormat.Json)]
    RetiradaDeMaterialIntegracaoResponseDTO SalvaRetiradaDeMaterial(string token, RetiradaDeMaterialIntegracaoRequestDTO retiradaDTO);

    #endregion

  }
}
