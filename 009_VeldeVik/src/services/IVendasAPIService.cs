/*
 * Declares the HTTP surface of a WCF service contract. A WebInvoke attribute on each operation
 * maps it to a verb and a URI template, and every operation returns an ApiResponseDTO serialized
 * as JSON. Every route carries the session id as a path segment, bound to the first parameter. GET
 * operations take all other input as string path segments. Every POST operation takes a single
 * Stream holding the raw request body. The mapping applies when the contract is exposed through a
 * WCF web HTTP endpoint, which dispatches each request to the implementing class by matching its
 * verb and template.
 */
using DataTransfer.DTO;
using System.IO;
using System.ServiceModel;
using System.ServiceModel.Web;

namespace VeldeVik.services
{
    /// <summary>
    /// WCF exposes only members marked OperationContract. WebInvoke fixes each member's verb and
    /// route, so renaming a method leaves its URL unchanged, but editing a template changes the URL
    /// that existing clients call.
    /// </summary>
    [ServiceContract]
    public interface IVendasAPIService
    {
        /// <summary>
        /// Path variables in a WCF UriTemplate can bind only to string parameters. So ids such as
        /// idAnoAgricola arrive as text, and the implementation has to convert them. A non-numeric
        /// segment still matches the route and reaches the method.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "GET",
            UriTemplate = "/ContratosDeVendaDeGraos/{sessionId}/{idAnoAgricola}",
            ResponseFormat = WebMessageFormat.Json)]
        ApiResponseDTO ListaContratosDoAno(
            string sessionId,
            string idAnoAgricola);
        /// <summary>
        /// Shares its literal prefix with ListaContratosDoAno, and WCF tells the two apart by
        /// segment count. For example, /ContratosDeVendaDeGraos/s1/4 binds sessionId "s1" and
        /// idAnoAgricola "4" to the operation above. Five variable segments after the prefix select
        /// this one instead.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "GET",
            UriTemplate = "/ContratosDeVendaDeGraos/{sessionId}/{idEmpresa}/{idCliente}/{idAnoAgricola}/{idItemDeEstoque}",
            ResponseFormat = WebMessageFormat.Json)]
        ApiResponseDTO ListaContratosDoCliente(
            string sessionId,
            string idEmpresa,
            string idCliente,
            string idAnoAgricola,
            string idItemDeEstoque);

        /// <summary>
        /// The path order here differs from ListaContratosDoCliente: idItemDeEstoque comes before
        /// idCliente. WCF binds by variable name, so a client that reuses the other segment order
        /// silently swaps the two ids.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "GET",
            UriTemplate = "/ContratosComEntregaAutorizada/{sessionId}/{idItemDeEstoque}/{idCliente}/{idAnoAgricola}",
            ResponseFormat = WebMessageFormat.Json)]
        ApiResponseDTO ListaContratosComEntregaAutorizada(
            string sessionId,
            string idItemDeEstoque,
            string idCliente,
            string idAnoAgricola);

        /// <summary>
        /// Template variable names must match the method parameter names, because WCF binds them by
        /// name. Renaming idCliente in only one of the two places breaks the binding.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "GET",
            UriTemplate = "/ContratosDaEmpresaECliente/{sessionId}/{idEmpresa}/{idCliente}",
            ResponseFormat = WebMessageFormat.Json)]
        ApiResponseDTO ListaContratosDaEmpresaECliente(
            string sessionId,
            string idEmpresa,
            string idCliente);

        /// <summary>
        /// A query sent as POST, so its criteria travel in the body rather than the path. Because
        /// the parameter is a Stream, WCF passes the raw body instead of deserializing it, and the
        /// implementation must read and parse the JSON itself.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "POST",
            UriTemplate = "/ListaConfirmacoesDeEntrega/{sessionId}",
            ResponseFormat = WebMessageFormat.Json,
            RequestFormat = WebMessageFormat.Json)]
        ApiResponseDTO ListaConfirmacoesDeEntrega(
            string sessionId,
            Stream inputStream);

        [OperationContract]
        [WebInvoke(Method = "POST",
         UriTemplate = "/ListaNotasFiscaisDeSaida/{sessionId}",
         ResponseFormat = WebMessageFormat.Json,
         RequestFormat = WebMessageFormat.Json)]
        ApiResponseDTO ListaNotasFiscaisDeSaida(
            string sessionId,
            Stream inputStream);

        /// <summary>
        /// Operations from here through GeraDanfe share the /NotasFiscaisDeSaida prefix. Each POST
        /// route is one literal action segment plus the session id, so the literal alone selects
        /// the operation.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "POST",
            UriTemplate = "/NotasFiscaisDeSaida/SalvaNota/{sessionId}",
            ResponseFormat = WebMessageFormat.Json,
            RequestFormat = WebMessageFormat.Json)]
        ApiResponseDTO SalvaNotaFiscalDeSaida(
            string sessionId,
            Stream inputStream);

        [OperationContract]
        [WebInvoke(Method = "POST",
            UriTemplate = "/NotasFiscaisDeSaida/NaoIncluirFatura/{sessionId}",
            ResponseFormat = WebMessageFormat.Json,
            RequestFormat = WebMessageFormat.Json)]
        ApiResponseDTO AlteraNotasFiscaisDeSaidaParaNaoIncluirFatura(
            string sessionId,
            Stream inputStream);

        [OperationContract]
        [WebInvoke(Method = "POST",
            UriTemplate = "/NotasFiscaisDeSaida/SalvaSolicitacaoDeVendaAInadimplente/{sessionId}",
            ResponseFormat = WebMessageFormat.Json,
            RequestFormat = WebMessageFormat.Json)]
        ApiResponseDTO SalvaSolicitacaoDeVendaAInadimplente(
            string sessionId,
            Stream inputStream);

        [OperationContract]
        [WebInvoke(Method = "POST",
            UriTemplate = "/NotasFiscaisDeSaida/AtualizaDataDeSaida/{sessionId}",
            ResponseFormat = WebMessageFormat.Json,
            RequestFormat = WebMessageFormat.Json)]
        ApiResponseDTO AtualizaDataDeSaidaDeNotaFiscal(
            string sessionId,
            Stream inputStream);

        /// <summary>
        /// dataInicial and dataFinal are each a single path segment. Date text containing a slash
        /// would split into extra segments, and the request would then fail to match this template.
        /// Both values reach the method as strings for the implementation to parse.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "GET",
            UriTemplate = "/NotasFiscaisDeSaida/RelatorioDeItens/{sessionId}/{dataInicial}/{dataFinal}",
            ResponseFormat = WebMessageFormat.Json)]
        ApiResponseDTO RelatorioDeItens(
            string sessionId,
            string dataInicial,
            string dataFinal);

        /// <summary>
        /// The literal Nota keeps this GET route apart from RelatorioDeItens, which has three
        /// variables after its literal instead of two.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "GET",
            UriTemplate = "/NotasFiscaisDeSaida/Nota/{sessionId}/{idNota}",
            ResponseFormat = WebMessageFormat.Json)]
        ApiResponseDTO ConsultaNotaFiscalDeSaida(
            string sessionId,
            string idNota);

        [OperationContract]
        [WebInvoke(Method = "POST",
            UriTemplate = "/NotasFiscaisDeSaida/RegistraCancelamentoDeNFe/{sessionId}",
            ResponseFormat = WebMessageFormat.Json,
            RequestFormat = WebMessageFormat.Json)]
        ApiResponseDTO RegistraCancelamentoDeNFe(
            string sessionId,
            Stream inputStream);

        [OperationContract]
        [WebInvoke(Method = "POST",
           UriTemplate = "/NotasFiscaisDeSaida/GeraXmlEnvio/{sessionId}",
           ResponseFormat = WebMessageFormat.Json,
           RequestFormat = WebMessageFormat.Json)]
        ApiResponseDTO GeraXmlDeNFeDeSaidaEnvio(
            string sessionId,
            Stream inputStream);

        [OperationContract]
        [WebInvoke(Method = "POST",
            UriTemplate = "/NotasFiscaisDeSaida/TransmiteNFe/{sessionId}",
            ResponseFormat = WebMessageFormat.Json,
            RequestFormat = WebMessageFormat.Json)]
        ApiResponseDTO TransmiteNFe(
            string sessionId,
            Stream inputStream);

       /// <summary>
       /// Takes only the company id after the session. The result comes back inside the returned
       /// ApiResponseDTO, as it does for every operation in this contract.
       /// </summary>
       [OperationContract]
        [WebInvoke(Method = "GET",
            UriTemplate = "/NotasFiscaisDeSaida/IsAssinaturaNoServidor/{sessionId}/{idEmpresa}",
            ResponseFormat = WebMessageFormat.Json)]
        ApiResponseDTO IsAssinaturaDeNFeNoServidor(
            string sessionId,
            string idEmpresa);


        /// <summary>
        /// The AssinaETransmite operations put only the session id in the URL. Everything else the
        /// operation needs must come in the JSON body.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "POST",
            UriTemplate = "/NotasFiscaisDeSaida/AssinaETransmiteNFe/{sessionId}",
            ResponseFormat = WebMessageFormat.Json,
            RequestFormat = WebMessageFormat.Json)]
        ApiResponseDTO AssinaETransmiteNFe(
         string sessionId,
         Stream inputStream);

        [OperationContract]
        [WebInvoke(Method = "POST",
            UriTemplate = "/NotasFiscaisDeSaida/AssinaETransmiteCancelamentoDeNFe/{sessionId}",
            ResponseFormat = WebMessageFormat.Json,
            RequestFormat = WebMessageFormat.Json)]
        ApiResponseDTO AssinaETransmiteCancelamentoDeNFe(
            string sessionId,
            Stream inputStream);

        [OperationContract]
        [WebInvoke(Method = "POST",
            UriTemplate = "/NotasFiscaisDeSaida/AssinaETransmiteCartaDeCorrecaoDeNFe/{sessionId}",
            ResponseFormat = WebMessageFormat.Json,
            RequestFormat = WebMessageFormat.Json)]
        ApiResponseDTO AssinaETransmiteCartaDeCorrecaoDeNFe(
            string sessionId,
            Stream inputStream);

        /// <summary>
        /// Although this and the next two operations produce documents, their response format is
        /// still a JSON ApiResponseDTO. Any generated file therefore has to be carried inside that
        /// object rather than as a raw HTTP body.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "POST",
            UriTemplate = "/NotasFiscaisDeSaida/GeraCartaDeCorrecaoEmPdf/{sessionId}",
            ResponseFormat = WebMessageFormat.Json,
            RequestFormat = WebMessageFormat.Json)]
        ApiResponseDTO GeraCartaDeCorrecaoEmPdf(
            string sessionId,
            Stream inputStream);

        [OperationContract]
        [WebInvoke(Method = "POST",
            UriTemplate = "/NotasFiscaisDeSaida/GeraDanfePreview/{sessionId}",
            ResponseFormat = WebMessageFormat.Json,
            RequestFormat = WebMessageFormat.Json)]
        ApiResponseDTO GeraDanfePreview(
            string sessionId,
            Stream inputStream);

        [OperationContract]
        [WebInvoke(Method = "POST",
            UriTemplate = "/NotasFiscaisDeSaida/GeraDanfe/{sessionId}",
            ResponseFormat = WebMessageFormat.Json,
            RequestFormat = WebMessageFormat.Json)]
        ApiResponseDTO GeraDanfe(
            string sessionId,
            Stream inputStream);

        /// <summary>
        /// Follows the same date-segment rule as RelatorioDeItens, but this route sits at the root
        /// instead of under NotasFiscaisDeSaida.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "GET",
            UriTemplate = "/RelatorioDeVendas/{sessionId}/{dataInicial}/{dataFinal}",
            ResponseFormat = WebMessageFormat.Json)]
        ApiResponseDTO RelatorioDeVendas(
            string sessionId,
            string dataInicial,
            string dataFinal);

        /// <summary>
        /// The plural literal NaturezasDeOperacoes and the singular NaturezaDeOperacao below are
        /// different literals. So the list route and the lookup route never compete, even though
        /// both are GETs.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "GET",
            UriTemplate = "/NaturezasDeOperacoes/{sessionId}",
            ResponseFormat = WebMessageFormat.Json)]
        ApiResponseDTO ListaNaturezasDeOperacoes(
            string sessionId);

        [OperationContract]
        [WebInvoke(Method = "GET",
            UriTemplate = "/NaturezaDeOperacao/{sessionId}/{idNatureza}",
            ResponseFormat = WebMessageFormat.Json)]
        ApiResponseDTO ConsultaNaturezaDeOperacao(
            string sessionId,
            string idNatureza);

        [OperationContract]
        [WebInvoke(Method = "POST",
            UriTemplate = "/SalvaNaturezaDeOperacao/{sessionId}",
            ResponseFormat = WebMessageFormat.Json,
            RequestFormat = WebMessageFormat.Json)]
        ApiResponseDTO SalvaNaturezaDeOperacao(
            string sessionId,
            Stream inputStream);

        /// <summary>
        /// Deletion uses POST with a body rather than the DELETE verb. What to remove is identified
        /// in the body, not in the path.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "POST",
            UriTemplate = "/ExcluiNaturezaDeOperacao/{sessionId}",
            ResponseFormat = WebMessageFormat.Json,
            RequestFormat = WebMessageFormat.Json)]
        ApiResponseDTO ExcluiNaturezaDeOperacao(
            string sessionId,
            Stream inputStream);

        /// <summary>
        /// Both include flags are string path segments, and WCF does not convert them to bool. The
        /// implementation decides how text such as "true" or "1" is read, and any text still
        /// matches the route.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "GET",
            UriTemplate = "/FretesDeVendas/{sessionId}/{incluirFretesALiquidar}/{incluirFretesLiquidados}",
            ResponseFormat = WebMessageFormat.Json)]
        ApiResponseDTO ListaFretesDeVendas(
            string sessionId,
            string incluirFretesALiquidar,
            string incluirFretesLiquidados);

        [OperationContract]
        [WebInvoke(Method = "POST",
            UriTemplate = "/ListaFretesDeVendasIdentificados/{sessionId}",
            ResponseFormat = WebMessageFormat.Json,
            RequestFormat = WebMessageFormat.Json)]
        ApiResponseDTO ListaFretesDeVendasIdentificados(
            string sessionId,
            Stream inputStream);

        /// <summary>
        /// Like the other list operations sent as POST, the filter comes in the Stream body. The
        /// route holds nothing but the session id.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "POST",
            UriTemplate = "/ListaPedidosDeVenda/{sessionId}",
            ResponseFormat = WebMessageFormat.Json,
            RequestFormat = WebMessageFormat.Json)]
        ApiResponseDTO ListaPedidosDeVenda(
            string sessionId,
            Stream inputStream);

        [OperationContract]
        [WebInvoke(Method = "POST",
            UriTemplate = "/ListaVendasPorPedido/{sessionId}",
            ResponseFormat = WebMessageFormat.Json,
            RequestFormat = WebMessageFormat.Json)]
        ApiResponseDTO ListaVendasPorPedido(
            string sessionId,
            Stream inputStream);

        /// <summary>
        /// The literals Pedido and PedidoDaEmpresaENumero, together with differing segment counts,
        /// keep these two GET lookups apart under the shared PedidosDeVenda prefix.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "GET",
            UriTemplate = "/PedidosDeVenda/Pedido/{sessionId}/{idPedido}",
            ResponseFormat = WebMessageFormat.Json)]
        ApiResponseDTO ConsultaPedidoDeVenda(
            string sessionId,
            string idPedido);

        [OperationContract]
        [WebInvoke(Method = "GET",
            UriTemplate = "/PedidosDeVenda/PedidoDaEmpresaENumero/{sessionId}/{idEmpresa}/{numeroDoPedido}",
            ResponseFormat = WebMessageFormat.Json)]
        ApiResponseDTO ConsultaPedidoDeVendaDaEmpresaENumero(
            string sessionId,
            string idEmpresa,
            string numeroDoPedido);

        /// <summary>
        /// ano and mes arrive as strings, as all path variables do. Range checks, such as mes
        /// between 1 and 12, can only happen in the implementation.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "GET",
            UriTemplate = "/Faturas/{sessionId}/{ano}/{mes}",
            ResponseFormat = WebMessageFormat.Json)]
        ApiResponseDTO ListaFaturas(
         string sessionId,
         string ano,
         string mes);

        /// <summary>
        /// This template has three segments, the same shape as the GET lookup
        /// /MDFes/{sessionId}/{idMDFe} below. The two are kept apart by HTTP verb. Adding a GET at
        /// /MDFes/Lista/{sessionId} would put a literal and a variable route of the same shape
        /// under one verb.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "POST",
            UriTemplate = "/MDFes/Lista/{sessionId}",
            ResponseFormat = WebMessageFormat.Json,
            RequestFormat = WebMessageFormat.Json)]
        ApiResponseDTO ListaMDFes(
            string sessionId,
            Stream inputStream);

        [OperationContract]
        [WebInvoke(Method = "GET",
            UriTemplate = "/MDFes/{sessionId}/{idMDFe}",
            ResponseFormat = WebMessageFormat.Json)]
        ApiResponseDTO ConsultaMDFe(
            string sessionId,
            string idMDFe);

        /// <summary>
        /// This template and the other MDFe routes below omit the leading slash used above. The
        /// template is matched relative to the endpoint's base address.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "POST",
            UriTemplate = "MDFes/Salva/{sessionId}",
            ResponseFormat = WebMessageFormat.Json,
            RequestFormat = WebMessageFormat.Json)]
        ApiResponseDTO SalvaMDFe(
            string sessionId,
            Stream inputStream);

        /// <summary>
        /// Each MDFe Registra operation has its own literal action segment. The kind of event being
        /// recorded is therefore chosen by the URL, not by a field in the body.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "POST",
            UriTemplate = "MDFes/RegistraTransmissao/{sessionId}",
            ResponseFormat = WebMessageFormat.Json,
            RequestFormat = WebMessageFormat.Json)]
        ApiResponseDTO RegistraTransmissaoDeMDFe(
            string sessionId,
            Stream inputStream);

        [OperationContract]
        [WebInvoke(Method = "POST",
            UriTemplate = "MDFes/RegistraRejeicao/{sessionId}",
            ResponseFormat = WebMessageFormat.Json,
            RequestFormat = WebMessageFormat.Json)]
        ApiResponseDTO RegistraRejeicaoDeMDFe(
            string sessionId,
            Stream inputStream);

        [OperationContract]
        [WebInvoke(Method = "POST",
            UriTemplate = "MDFes/RegistraRejeicaoDeEvento/{sessionId}",
            ResponseFormat = WebMessageFormat.Json,
            RequestFormat = WebMessageFormat.Json)]
        ApiResponseDTO RegistraRejeicaoDeEventoDeMDFe(
            string sessionId,
            Stream inputStream);

        [OperationContract]
        [WebInvoke(Method = "POST",
            UriTemplate = "MDFes/RegistraAutorizacaoDeUso/{sessionId}",
            ResponseFormat = WebMessageFormat.Json,
            RequestFormat = WebMessageFormat.Json)]
        ApiResponseDTO RegistraAutorizacaoDeUsoDeMDFe(
            string sessionId,
            Stream inputStream);

        [OperationContract]
        [WebInvoke(Method = "POST",
            UriTemplate = "MDFes/RegistraCancelamento/{sessionId}",
            ResponseFormat = WebMessageFormat.Json,
            RequestFormat = WebMessageFormat.Json)]
        ApiResponseDTO RegistraCancelamentoDeMDFe(
            string sessionId,
            Stream inputStream);

        [OperationContract]
        [WebInvoke(Method = "POST",
            UriTemplate = "MDFes/RegistraEncerramento/{sessionId}",
            ResponseFormat = WebMessageFormat.Json,
            RequestFormat = WebMessageFormat.Json)]
        ApiResponseDTO RegistraEncerramentoDeMDFe(
            string sessionId,
            Stream inputStream);

        /// <summary>
        /// Exclusion is again a POST carrying its input in the body, matching
        /// ExcluiNaturezaDeOperacao rather than using the DELETE verb.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "POST",
            UriTemplate = "MDFes/Exclui/{sessionId}",
            ResponseFormat = WebMessageFormat.Json,
            RequestFormat = WebMessageFormat.Json)]
        ApiResponseDTO ExcluiMDFe(
            string sessionId,
            Stream inputStream);

        [OperationContract]
        [WebInvoke(Method = "POST",
            UriTemplate = "MDFes/RegistraAdicaoDeCondutor/{sessionId}",
            ResponseFormat = WebMessageFormat.Json,
            RequestFormat = WebMessageFormat.Json)]
        ApiResponseDTO RegistraAdicaoDeCondutorDeMDFe(
            string sessionId,
            Stream inputStream);

        /// <summary>
        /// CTe list operations are POST so that their filters can travel in the JSON body. Each is
        /// chosen by its literal segment: Lista, ListaCTesIdentificados or ListaCTesSemMDFe.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "POST",
            UriTemplate = "/CTes/Lista/{sessionId}",
            ResponseFormat = WebMessageFormat.Json,
            RequestFormat = WebMessageFormat.Json)]
        ApiResponseDTO ListaCTes(
            string sessionId,
            Stream inputStream);

        [OperationContract]
        [WebInvoke(Method = "POST",
            UriTemplate = "/CTes/ListaCTesIdentificados/{sessionId}",
            ResponseFormat = WebMessageFormat.Json,
            RequestFormat = WebMessageFormat.Json)]
        ApiResponseDTO ListaCTesIdentificados(
            string sessionId,
            Stream inputStream);

        [OperationContract]
        [WebInvoke(Method = "POST",
            UriTemplate = "/CTes/ListaCTesSemMDFe/{sessionId}",
            ResponseFormat = WebMessageFormat.Json,
            RequestFormat = WebMessageFormat.Json)]
        ApiResponseDTO ListaCTesSemMDFe(
            string sessionId,
            Stream inputStream);

        /// <summary>
        /// Like the MDFe lookup, this three-segment GET shares its shape with the POST
        /// /CTes/Lista/{sessionId} above and is separated from it only by verb. NumeroDoUltimoCTe
        /// below has four segments, so it cannot collide with this route.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "GET",
            UriTemplate = "/CTes/{sessionId}/{idCTe}",
            ResponseFormat = WebMessageFormat.Json)]
        ApiResponseDTO ConsultaCTe(
            string sessionId,
            string idCTe);

        /// <summary>
        /// idInscricaoEstadual is the only key besides the session. It arrives as text, like every
        /// path variable.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "GET",
            UriTemplate = "/CTes/NumeroDoUltimoCTe/{sessionId}/{idInscricaoEstadual}",
            ResponseFormat = WebMessageFormat.Json)]
        ApiResponseDTO ConsultaNumeroDoUltimoCTe(
            string sessionId,
            string idInscricaoEstadual);

        /// <summary>
        /// The CTe write routes drop the leading slash, just as the MDFe ones do. Each Registra
        /// literal selects the event type, as described for MDFe.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "POST",
            UriTemplate = "CTes/Salva/{sessionId}",
            ResponseFormat = WebMessageFormat.Json,
            RequestFormat = WebMessageFormat.Json)]
        ApiResponseDTO SalvaCTe(
            string sessionId,
            Stream inputStream);

        [OperationContract]
        [WebInvoke(Method = "POST",
            UriTemplate = "CTes/RegistraTransmissao/{sessionId}",
            ResponseFormat = WebMessageFormat.Json,
            RequestFormat = WebMessageFormat.Json)]
        ApiResponseDTO RegistraTransmissaoDeCTe(
            string sessionId,
            Stream inputStream);

        [OperationContract]
        [WebInvoke(Method = "POST",
            UriTemplate = "CTes/RegistraRejeicao/{sessionId}",
            ResponseFormat = WebMessageFormat.Json,
            RequestFormat = WebMessageFormat.Json)]
        ApiResponseDTO RegistraRejeicaoDeCTe(
            string sessionId,
            Stream inputStream);

        [OperationContract]
        [WebInvoke(Method = "POST",
            UriTemplate = "CTes/RegistraRejeicaoDeEvento/{sessionId}",
            ResponseFormat = WebMessageFormat.Json,
            RequestFormat = WebMessageFormat.Json)]
        ApiResponseDTO RegistraRejeicaoDeEventoDeCTe(
            string sessionId,
            Stream inputStream);

        [OperationContract]
        [WebInvoke(Method = "POST",
            UriTemplate = "CTes/RegistraAutorizacaoDeUso/{sessionId}",
            ResponseFormat = WebMessageFormat.Json,
            RequestFormat = WebMessageFormat.Json)]
        ApiResponseDTO RegistraAutorizacaoDeUsoDeCTe(
            string sessionId,
            Stream inputStream);

        [OperationContract]
        [WebInvoke(Method = "POST",
            UriTemplate = "CTes/RegistraCancelamento/{sessionId}",
            ResponseFormat = WebMessageFormat.Json,
            RequestFormat = WebMessageFormat.Json)]
        ApiResponseDTO RegistraCancelamentoDeCTe(
            string sessionId,
            Stream inputStream);

        [OperationContract]
        [WebInvoke(Method = "POST",
            UriTemplate = "CTes/RegistraEncerramento/{sessionId}",
            ResponseFormat = WebMessageFormat.Json,
            RequestFormat = WebMessageFormat.Json)]
        ApiResponseDTO RegistraEncerramentoDeCTe(
            string sessionId,
            Stream inputStream);

        /// <summary>
        /// This operation has no MDFe counterpart in this contract. Its input, like that of the
        /// other CTe events, is read from the Stream body.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "POST",
            UriTemplate = "CTes/RegistraEnvioPorEmail/{sessionId}",
            ResponseFormat = WebMessageFormat.Json,
            RequestFormat = WebMessageFormat.Json)]
        ApiResponseDTO RegistraEnvioDeCTePorEmail(
           string sessionId,
           Stream inputStream);

        [OperationContract]
        [WebInvoke(Method = "POST",
            UriTemplate = "CTes/Exclui/{sessionId}",
            ResponseFormat = WebMessageFormat.Json,
            RequestFormat = WebMessageFormat.Json)]
        ApiResponseDTO ExcluiCTe(
            string sessionId,
            Stream inputStream);

        /// <summary>
        /// This and ListaClassesTributarias take no parameter beyond the session id, so the route
        /// offers no way to filter. Any narrowing must happen on the client.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "GET",
            UriTemplate = "/SituacoesTributarias/{sessionId}",
            ResponseFormat = WebMessageFormat.Json)]
        ApiResponseDTO ListaSituacoesTributarias(
            string sessionId);

        [OperationContract]
        [WebInvoke(Method = "GET",
            UriTemplate = "/ClassesTributarias/{sessionId}",
            ResponseFormat = WebMessageFormat.Json)]
        ApiResponseDTO ListaClassesTributarias(
            string sessionId);
    }
}
