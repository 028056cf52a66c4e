using DataTransfer.DTO;
using System.IO;
using System.ServiceModel;
using System.ServiceModel.Web;

namespace VeldeVik.services
{
    /// <summary>
    /// Purchases (fleet service orders, purchase requisitions and orders, electronic documents received,
    /// supplier invoices, freight, supplier equivalences, service measurements, transport documents,
    /// quotation maps, fleet purchases). Every operation takes the session id as the first path segment
    /// after the route's literal prefix and answers with ApiResponseDTO serialized as JSON. POST
    /// operations read their body as a raw Stream and parse the JSON themselves.
    /// </summary>
    [ServiceContract]
    public interface IComprasAPIService
    {
        /// <summary>
        /// The body is a FiltroDeOrdensDeServicosFrotasDTO.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "/OrdensDeServicosFrotas/ListaOrdensDeServicosFrotas/{sessionId}", ResponseFormat = WebMessageFormat.Json, RequestFormat = WebMessageFormat.Json)]
        ApiResponseDTO ListaOrdensDeServicosFrotas(string sessionId, Stream inputStream);

        /// <summary>
        /// The body is a JSON array of fleet service order ids, for example [3, 4].
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "/OrdensDeServicosFrotas/AtribuiSituacaoFaturadaAOrdensDeServicosFrotas/{sessionId}", ResponseFormat = WebMessageFormat.Json, RequestFormat = WebMessageFormat.Json)]
        ApiResponseDTO AtribuiSituacaoFaturadaAOrdensDeServicosFrotas(string sessionId, Stream inputStream);

        /// <summary>
        /// The body is a JSON array of fleet service order ids.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "/OrdensDeServicosFrotas/EnviaEmailsDeNotificacaoDeOrdensDeServicosFrotas/{sessionId}", ResponseFormat = WebMessageFormat.Json, RequestFormat = WebMessageFormat.Json)]
        ApiResponseDTO EnviaEmailsDeNotificacaoDeOrdensDeServicosFrotas(string sessionId, Stream inputStream);

        /// <summary>
        /// Reads, but the filter (FiltroDeRequisicoesDeComprasDTO) travels in the body, hence POST.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "/RequisicoesDeCompras/ListaRequisicoesDeCompras/{sessionId}", ResponseFormat = WebMessageFormat.Json, RequestFormat = WebMessageFormat.Json)]
        ApiResponseDTO ListaRequisicoesDeCompras(string sessionId, Stream inputStream);

        [OperationContract]
        [WebInvoke(Method = "GET", UriTemplate = "/RequisicoesDeCompras/ListaRequisicoesDeComprasEmAberto/{sessionId}/{idEmpresa}", ResponseFormat = WebMessageFormat.Json)]
        ApiResponseDTO ListaRequisicoesDeComprasEmAberto(string sessionId, string idEmpresa);

        [OperationContract]
        [WebInvoke(Method = "GET", UriTemplate = "/RequisicoesDeCompras/ListaRequisicoesDeComprasSemMapa/{sessionId}", ResponseFormat = WebMessageFormat.Json)]
        ApiResponseDTO ListaRequisicoesDeComprasSemMapa(string sessionId);

        [OperationContract]
        [WebInvoke(Method = "GET", UriTemplate = "/RequisicoesDeCompras/ConsultaRequisicaoDeCompra/{sessionId}/{idRequisicao}", ResponseFormat = WebMessageFormat.Json)]
        ApiResponseDTO ConsultaRequisicaoDeCompra(string sessionId, string idRequisicao);

        /// <summary>
        /// The requisition as it was saved in that version (numbered from 1).
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "GET", UriTemplate = "/RequisicoesDeCompras/ConsultaVersaoDeRequisicaoDeCompra/{sessionId}/{idRequisicao}/{numeroDaVersao}", ResponseFormat = WebMessageFormat.Json)]
        ApiResponseDTO ConsultaVersaoDeRequisicaoDeCompra(string sessionId, string idRequisicao, string numeroDaVersao);

        /// <summary>
        /// The body is a JSON array of requisition ids; one unknown id refuses the whole batch.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "/RequisicoesDeCompras/AtribuiSituacaoDeCompraEncerradaEmRequisicoes/{sessionId}", ResponseFormat = WebMessageFormat.Json, RequestFormat = WebMessageFormat.Json)]
        ApiResponseDTO AtribuiSituacaoDeCompraEncerradaEmRequisicoes(string sessionId, Stream inputStream);

        /// <summary>
        /// The body is a JSON array of requisition ids; one unknown id refuses the whole batch.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "/RequisicoesDeCompras/DesfazSituacaoDeCompraEncerradaEmRequisicoes/{sessionId}", ResponseFormat = WebMessageFormat.Json, RequestFormat = WebMessageFormat.Json)]
        ApiResponseDTO DesfazSituacaoDeCompraEncerradaEmRequisicoes(string sessionId, Stream inputStream);

        /// <summary>
        /// The body is a RequisicaoDeCompraDTO; Id 0 inserts. Each save makes a new version. The answer's Dados is the requisition's Identificador.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "/RequisicoesDeCompras/SalvaRequisicaoDeCompra/{sessionId}", ResponseFormat = WebMessageFormat.Json, RequestFormat = WebMessageFormat.Json)]
        ApiResponseDTO SalvaRequisicaoDeCompra(string sessionId, Stream inputStream);

        /// <summary>
        /// The body is a SolicitacaoDePreAprovacaoDeRequisicaoDeCompraDTO; the request goes by e-mail to the users named.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "/RequisicoesDeCompras/SolicitaPreAprovacaoDeRequisicaoDeCompra/{sessionId}", ResponseFormat = WebMessageFormat.Json, RequestFormat = WebMessageFormat.Json)]
        ApiResponseDTO SolicitaPreAprovacaoDeRequisicaoDeCompra(string sessionId, Stream inputStream);

        /// <summary>
        /// The body is a SolicitacaoDeAprovacaoDeRequisicaoDeCompraDTO; the request goes by e-mail to the users named.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "/RequisicoesDeCompras/SolicitaAprovacaoDeRequisicaoDeCompra/{sessionId}", ResponseFormat = WebMessageFormat.Json, RequestFormat = WebMessageFormat.Json)]
        ApiResponseDTO SolicitaAprovacaoDeRequisicaoDeCompra(string sessionId, Stream inputStream);

        /// <summary>
        /// The body is a JSON array of requisition ids.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "/RequisicoesDeCompras/PreAprovaRequisicoesDeCompras/{sessionId}", ResponseFormat = WebMessageFormat.Json, RequestFormat = WebMessageFormat.Json)]
        ApiResponseDTO PreAprovaRequisicoesDeCompras(string sessionId, Stream inputStream);

        /// <summary>
        /// The body is a JSON array of requisition ids.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "/RequisicoesDeCompras/AprovaRequisicoesDeCompras/{sessionId}", ResponseFormat = WebMessageFormat.Json, RequestFormat = WebMessageFormat.Json)]
        ApiResponseDTO AprovaRequisicoesDeCompras(string sessionId, Stream inputStream);

        [OperationContract]
        [WebInvoke(Method = "GET", UriTemplate = "/OrdensDeCompras/ConsultaOrdemDeCompra/{sessionId}/{idOrdem}", ResponseFormat = WebMessageFormat.Json)]
        ApiResponseDTO ConsultaOrdemDeCompra(string sessionId, string idOrdem);

        [OperationContract]
        [WebInvoke(Method = "GET", UriTemplate = "/OrdensDeCompras/ConsultaUltimaOrdemDeCompraDaEmpresa/{sessionId}/{idEmpresa}", ResponseFormat = WebMessageFormat.Json)]
        ApiResponseDTO ConsultaUltimaOrdemDeCompraDaEmpresa(string sessionId, string idEmpresa);

        /// <summary>
        /// The dates are path segments in a form ToDateTime reads.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "GET", UriTemplate = "/OrdensDeCompras/ListaOrdensDeComprasDoPeriodo/{sessionId}/{dataInicial}/{dataFinal}", ResponseFormat = WebMessageFormat.Json)]
        ApiResponseDTO ListaOrdensDeComprasDoPeriodo(string sessionId, string dataInicial, string dataFinal);

        [OperationContract]
        [WebInvoke(Method = "GET", UriTemplate = "/OrdensDeCompras/ListaOrdensDeComprasDeServicosAgricolas/{sessionId}", ResponseFormat = WebMessageFormat.Json)]
        ApiResponseDTO ListaOrdensDeComprasDeServicosAgricolas(string sessionId);

        [OperationContract]
        [WebInvoke(Method = "GET", UriTemplate = "/OrdensDeCompras/ListaItensDeOrdensDeComprasDoFornecedor/{sessionId}/{idFornecedor}", ResponseFormat = WebMessageFormat.Json)]
        ApiResponseDTO ListaItensDeOrdensDeComprasDoFornecedor(string sessionId, string idFornecedor);

        [OperationContract]
        [WebInvoke(Method = "GET", UriTemplate = "/ComprasFrotas/ListaOrdensDeComprasFrotasAVincular/{sessionId}/{opcaoDeBusca}/{argumentoBusca}", ResponseFormat = WebMessageFormat.Json)]
        ApiResponseDTO ListaOrdensDeComprasFrotasAVincular(string sessionId, string opcaoDeBusca, string argumentoBusca);

        [OperationContract]
        [WebInvoke(Method = "GET", UriTemplate = "/OrdensDeCompras/ListaOrdensDeCompraComSaldoAReceber/{sessionId}/{idFornecedor}/{idEmpresa}", ResponseFormat = WebMessageFormat.Json)]
        ApiResponseDTO ListaOrdensDeCompraComSaldoAReceber(string sessionId, string idFornecedor, string idEmpresa);

        [OperationContract]
        [WebInvoke(Method = "GET", UriTemplate = "/OrdensDeCompras/ListaItensDeOrdensDeComprasComSaldoAReceber/{sessionId}/{idFornecedor}/{idItemDeEstoque}/{idEmpresa}", ResponseFormat = WebMessageFormat.Json)]
        ApiResponseDTO ListaItensDeOrdensDeComprasComSaldoAReceber(string sessionId, string idFornecedor, string idItemDeEstoque, string idEmpresa);

        /// <summary>
        /// The body is an OrdemDeCompraDTO; IdOrdem 0 inserts. The answer's Dados is the order's Identificador.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "/OrdensDeCompras/SalvaOrdemDeCompra/{sessionId}", ResponseFormat = WebMessageFormat.Json, RequestFormat = WebMessageFormat.Json)]
        ApiResponseDTO SalvaOrdemDeCompra(string sessionId, Stream inputStream);

        /// <summary>
        /// The body is a JSON array of order ids; the answer's Dados lists the approved orders' Identificadores.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "/OrdensDeCompras/AprovaOrdensDeCompras/{sessionId}", ResponseFormat = WebMessageFormat.Json, RequestFormat = WebMessageFormat.Json)]
        ApiResponseDTO AprovaOrdensDeCompras(string sessionId, Stream inputStream);

        /// <summary>
        /// The body is the order's id.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "/OrdensDeCompras/ExcluiOrdemDeCompra/{sessionId}", ResponseFormat = WebMessageFormat.Json, RequestFormat = WebMessageFormat.Json)]
        ApiResponseDTO ExcluiOrdemDeCompra(string sessionId, Stream inputStream);

        [OperationContract]
        [WebInvoke(Method = "GET", UriTemplate = "/OrdensDeCompras/ListaEntregasDeItemDeOrdem/{sessionId}/{idItemDeOrdemDeCompra}", ResponseFormat = WebMessageFormat.Json)]
        ApiResponseDTO ListaEntregasDeItemDeOrdem(string sessionId, string idItemDeOrdemDeCompra);

        /// <summary>
        /// The body is a SolicitacaoDeAprovacaoDeOrdemDeCompraDTO; the request goes by e-mail to the users named.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "/OrdensDeCompras/SolicitaAprovacaoDeOrdemDeCompra/{sessionId}", ResponseFormat = WebMessageFormat.Json, RequestFormat = WebMessageFormat.Json)]
        ApiResponseDTO SolicitaAprovacaoDeOrdemDeCompra(string sessionId, Stream inputStream);

        /// <summary>
        /// The body is the order's id.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "/OrdensDeCompras/CancelaOrdemDeCompra/{sessionId}", ResponseFormat = WebMessageFormat.Json, RequestFormat = WebMessageFormat.Json)]
        ApiResponseDTO CancelaOrdemDeCompra(string sessionId, Stream inputStream);

        /// <summary>
        /// Answers whether the client may query the SEFAZ distribution now (SEFAZ refuses queries closer than the interval it sets).
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "GET", UriTemplate = "/DFes/AutorizaDownloadDeDFes/{sessionId}", ResponseFormat = WebMessageFormat.Json)]
        ApiResponseDTO AutorizaDownloadDeDFes(string sessionId);

        /// <summary>
        /// Reads, but the filter (FiltroResumosNFesDTO) travels in the body, hence POST.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "/DFes/ListaResumosDeDFes/{sessionId}", ResponseFormat = WebMessageFormat.Json, RequestFormat = WebMessageFormat.Json)]
        ApiResponseDTO ListaResumosDeDFes(string sessionId, Stream inputStream);

        [OperationContract]
        [WebInvoke(Method = "GET", UriTemplate = "/DFes/ConsultaResumoDeDFe/{sessionId}/{idResumo}", ResponseFormat = WebMessageFormat.Json)]
        ApiResponseDTO ConsultaResumoDeDFe(string sessionId, string idResumo);

        [OperationContract]
        [WebInvoke(Method = "GET", UriTemplate = "/DFes/ConsultaUltimoNsu/{sessionId}/{cnpjCpfDoDestinatario}", ResponseFormat = WebMessageFormat.Json)]
        ApiResponseDTO ConsultaUltimoNsu(string sessionId, string cnpjCpfDoDestinatario);

        /// <summary>
        /// The body is a JSON array: the recipient's CNPJ or CPF, then the last NSU read.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "/DFes/SalvaUltimoNsu/{sessionId}", ResponseFormat = WebMessageFormat.Json, RequestFormat = WebMessageFormat.Json)]
        ApiResponseDTO SalvaUltimoNsu(string sessionId, Stream inputStream);

        /// <summary>
        /// The body is a ResumosNFeDTO with the summaries and events the client read from the SEFAZ distribution.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "/DFes/SalvaResumosDeDFes/{sessionId}", ResponseFormat = WebMessageFormat.Json, RequestFormat = WebMessageFormat.Json)]
        ApiResponseDTO SalvaResumosDeDFes(string sessionId, Stream inputStream);

        /// <summary>
        /// The body is a RegistroDeManifestacaoDoDestinatarioDTO.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "/DFes/RegistraManifestacaoDoDestinatarioDeDFe/{sessionId}", ResponseFormat = WebMessageFormat.Json, RequestFormat = WebMessageFormat.Json)]
        ApiResponseDTO RegistraManifestacaoDoDestinatarioDeDFe(string sessionId, Stream inputStream);

        /// <summary>
        /// The body is an EnvelopeDTO carrying a zip of NF-e XML files.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "/DFes/ArmazenaXmls/{sessionId}", ResponseFormat = WebMessageFormat.Json, RequestFormat = WebMessageFormat.Json)]
        ApiResponseDTO ArmazenaXmls(string sessionId, Stream inputStream);

        [OperationContract]
        [WebInvoke(Method = "GET", UriTemplate = "/DFes/ListaNsusAusentes/{sessionId}/{idEmpresa}", ResponseFormat = WebMessageFormat.Json)]
        ApiResponseDTO ListaNsusAusentes(string sessionId, string idEmpresa);

        /// <summary>
        /// The dates are path segments in a form ToDateTime reads; the two flags are "true" or "false".
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "GET", UriTemplate = "/NotasFiscaisDeEntrada/ListaNotasFiscaisDeEntrada/{sessionId}/{dataDeEntradaInicial}/{dataDeEntradaFinal}/{lancadasEmContasAPagar}/{naoLancadasEmContasAPagar}", ResponseFormat = WebMessageFormat.Json)]
        ApiResponseDTO ListaNotasFiscaisDeEntrada(string sessionId, string dataDeEntradaInicial, string dataDeEntradaFinal, string lancadasEmContasAPagar, string naoLancadasEmContasAPagar);

        /// <summary>
        /// Reads, but the search (ArgumentosParaBuscaDTO) travels in the body, hence POST.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "/NotasFiscaisDeEntrada/ListaNotasFiscaisDeEntradaContendo/{sessionId}", ResponseFormat = WebMessageFormat.Json, RequestFormat = WebMessageFormat.Json)]
        ApiResponseDTO ListaNotasFiscaisDeEntradaContendo(string sessionId, Stream inputStream);

        /// <summary>
        /// The body is a NotaFiscalDeCompraDTO; Id 0 inserts. The answer's Dados is the invoice's Identificador.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "/NotasFiscaisDeEntrada/SalvaNotaFiscalDeCompra/{sessionId}", ResponseFormat = WebMessageFormat.Json, RequestFormat = WebMessageFormat.Json)]
        ApiResponseDTO SalvaNotaFiscalDeCompra(string sessionId, Stream inputStream);

        /// <summary>
        /// The body is an ExclusaoDTO; only its first id is used.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "/NotasFiscaisDeEntrada/ExcluiIntegracaoDeNotaFiscalDeEntrada/{sessionId}", ResponseFormat = WebMessageFormat.Json, RequestFormat = WebMessageFormat.Json)]
        ApiResponseDTO ExcluiIntegracaoDeNotaFiscalDeEntrada(string sessionId, Stream inputStream);

        [OperationContract]
        [WebInvoke(Method = "GET", UriTemplate = "/NotasFiscaisDeEntrada/ListaCuponsFiscaisNaoAcobertados/{sessionId}/{idEmpresa}/{idFornecedor}/{dataLimite}/{idNota}", ResponseFormat = WebMessageFormat.Json)]
        ApiResponseDTO ListaCuponsFiscaisNaoAcobertados(string sessionId, string idEmpresa, string idFornecedor, string dataLimite, string idNota);

        /// <summary>
        /// Creates the attachments folder and the XML document type when they are missing, hence it writes.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "GET", UriTemplate = "/NotasFiscaisDeEntrada/ConsultaParametrosParaArquivamentoDeNotas/{sessionId}", ResponseFormat = WebMessageFormat.Json)]
        ApiResponseDTO ConsultaParametrosParaArquivamentoDeNotas(string sessionId);

        [OperationContract]
        [WebInvoke(Method = "GET", UriTemplate = "/FretesDeCompras/ListaFretesDeCompras/{sessionId}/{incluirFretesALiquidar}/{incluirFretesLiquidados}", ResponseFormat = WebMessageFormat.Json)]
        ApiResponseDTO ListaFretesDeCompras(string sessionId, string incluirFretesALiquidar, string incluirFretesLiquidados);

        /// <summary>
        /// The body is a JSON array of freight ids.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "/FretesDeCompras/ListaFretesDeComprasIdentificados/{sessionId}", ResponseFormat = WebMessageFormat.Json, RequestFormat = WebMessageFormat.Json)]
        ApiResponseDTO ListaFretesDeComprasIdentificados(string sessionId, Stream inputStream);

        /// <summary>
        /// Reads, but the request (EquivalenciasDeFornecedorPorClasseEValorRequest) travels in the body, hence POST.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "/EquivalenciasDeFornecedores/ListaEquivalenciasDeFornecedorPorClasseEValor/{sessionId}", ResponseFormat = WebMessageFormat.Json, RequestFormat = WebMessageFormat.Json)]
        ApiResponseDTO ListaEquivalenciasDeFornecedorPorClasseEValor(string sessionId, Stream inputStream);

        /// <summary>
        /// The body is a MedicaoDeServicoDTO. The answer's Dados is the measurement's Identificador.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "/MedicoesDeServicos/SalvaMedicaoDeServico/{sessionId}", ResponseFormat = WebMessageFormat.Json, RequestFormat = WebMessageFormat.Json)]
        ApiResponseDTO SalvaMedicaoDeServico(string sessionId, Stream inputStream);

        [OperationContract]
        [WebInvoke(Method = "GET", UriTemplate = "/MedicoesDeServicos/ConsultaMedicaoDeServico/{sessionId}/{idMedicao}", ResponseFormat = WebMessageFormat.Json)]
        ApiResponseDTO ConsultaMedicaoDeServico(string sessionId, string idMedicao);

        /// <summary>
        /// The body is a JSON array of measurement ids.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "/MedicoesDeServicos/ExcluiMedicoes/{sessionId}", ResponseFormat = WebMessageFormat.Json, RequestFormat = WebMessageFormat.Json)]
        ApiResponseDTO ExcluiMedicoes(string sessionId, Stream inputStream);

        /// <summary>
        /// The body is a ConhecimentoDeTransporteDTO. The answer's Dados is the document's Identificador.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "/ConhecimentosDeTransporte/SalvaConhecimentoDeTransporte/{sessionId}", ResponseFormat = WebMessageFormat.Json, RequestFormat = WebMessageFormat.Json)]
        ApiResponseDTO SalvaConhecimentoDeTransporte(string sessionId, Stream inputStream);

        [OperationContract]
        [WebInvoke(Method = "GET", UriTemplate = "/MapasDeCotacoes/ListaArvoreDeMapasDeCotacoes/{sessionId}", ResponseFormat = WebMessageFormat.Json)]
        ApiResponseDTO ListaArvoreDeMapasDeCotacoes(string sessionId);

        [OperationContract]
        [WebInvoke(Method = "GET", UriTemplate = "/MapasDeCotacoes/ListaMapasDeCotacoesDoAno/{sessionId}/{ano}", ResponseFormat = WebMessageFormat.Json)]
        ApiResponseDTO ListaMapasDeCotacoesDoAno(string sessionId, string ano);

        [OperationContract]
        [WebInvoke(Method = "GET", UriTemplate = "/MapasDeCotacoes/ListaMapasDeCotacoesDoMes/{sessionId}/{ano}/{mes}", ResponseFormat = WebMessageFormat.Json)]
        ApiResponseDTO ListaMapasDeCotacoesDoMes(string sessionId, string ano, string mes);

        [OperationContract]
        [WebInvoke(Method = "GET", UriTemplate = "/MapasDeCotacoes/ConsultaMapaDeCotacoes/{sessionId}/{idMapa}", ResponseFormat = WebMessageFormat.Json)]
        ApiResponseDTO ConsultaMapaDeCotacoes(string sessionId, string idMapa);

        /// <summary>
        /// The body is a MapaDeCotacoesDTO. The answer's Dados is the map's Identificador.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "/MapasDeCotacoes/SalvaMapaDeCotacoes/{sessionId}", ResponseFormat = WebMessageFormat.Json, RequestFormat = WebMessageFormat.Json)]
        ApiResponseDTO SalvaMapaDeCotacoes(string sessionId, Stream inputStream);

        /// <summary>
        /// The body is the map's id.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "/MapasDeCotacoes/ExcluiMapaDeCotacoes/{sessionId}", ResponseFormat = WebMessageFormat.Json, RequestFormat = WebMessageFormat.Json)]
        ApiResponseDTO ExcluiMapaDeCotacoes(string sessionId, Stream inputStream);

        /// <summary>
        /// The body is a MapaDeCotacoesDTO.FornecedorDTO: the map and the supplier whose quotes become the order.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "/OrdensDeCompras/GeraOrdemDeCompra/{sessionId}", ResponseFormat = WebMessageFormat.Json, RequestFormat = WebMessageFormat.Json)]
        ApiResponseDTO GeraOrdemDeCompra(string sessionId, Stream inputStream);

        [OperationContract]
        [WebInvoke(Method = "GET", UriTemplate = "/ComprasFrotas/ListaComprasFrotas/{sessionId}/{dataInicial}/{dataFinal}", ResponseFormat = WebMessageFormat.Json)]
        ApiResponseDTO ListaComprasFrotas(string sessionId, string dataInicial, string dataFinal);
    }
}
