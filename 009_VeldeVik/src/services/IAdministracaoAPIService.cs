/*
 * Declares the JSON-over-HTTP face of the administration service as a WCF contract. Each operation
 * maps an HTTP verb and a URI template onto a method and returns an ApiResponseDTO serialized as
 * JSON. Every template carries the session id as a path segment, and the GET operations take their
 * other keys from the path as well. The POST operations instead receive the request body as an
 * unparsed Stream, which the implementation must read and decode itself. The templates are the
 * public routes, so renaming a parameter or editing a template changes what clients must call.
 */
using DataTransfer.DTO;
using DataTransfer.Proxy;
using Domain.dto;
using Domain.entity;
using System;
using System.ServiceModel;
using System.ServiceModel.Web;

namespace VeldeVik.services {
	/// <summary>
	/// WCF binds each {name} in a UriTemplate path to the method parameter of the same name,
	/// matched without regard to case, and path variables must be strings. That is why ids such as
	/// idConta and idUsuario arrive as string, and any numeric conversion falls to the
	/// implementation. A template variable with no matching parameter stops the service host from
	/// opening.
	/// </summary>
	[ServiceContract]
	public interface IAdministracaoAPIService
	{
		//// PERFIS ////

		[OperationContract]
		[WebInvoke(Method = "GET", UriTemplate = "/Perfis/{sessionId}", ResponseFormat = WebMessageFormat.Json)]
		ApiResponseDTO ListaPerfis(string sessionId);

		/// <summary>
		/// With a Stream parameter WCF hands over the raw request body without deserializing it, so
		/// RequestFormat decodes nothing here. A Stream must be the sole body parameter, which
		/// leaves sessionId to come from the path.
		/// </summary>
		[OperationContract]
		[WebInvoke(Method = "POST", UriTemplate = "/SalvaPerfil/{sessionId}", ResponseFormat = WebMessageFormat.Json, RequestFormat = WebMessageFormat.Json)]
		ApiResponseDTO SalvaPerfil(string sessionId, System.IO.Stream inputStream);
		
		//// CONTAS DE EMAIL ////

		[OperationContract]
		[WebInvoke(Method = "GET", UriTemplate = "/ContasDeEmail/{sessionId}", ResponseFormat = WebMessageFormat.Json)]
		ApiResponseDTO ListaContasDeEmail(string sessionId);

		/// <summary>
		/// Example: GET /ContaDeEmail/s1/7 binds sessionId to "s1" and idConta to "7". A request
		/// missing either segment does not match this template.
		/// </summary>
		[OperationContract]
		[WebInvoke(Method = "GET", UriTemplate = "/ContaDeEmail/{sessionId}/{idConta}", ResponseFormat = WebMessageFormat.Json)]
		ApiResponseDTO ConsultaContaDeEmail(string sessionId, string idConta);

		/// <summary>
		/// The record's fields travel in the POST body as JSON that the implementation parses from
		/// inputStream, not in path segments.
		/// </summary>
		[OperationContract]
		[WebInvoke(Method = "POST", UriTemplate = "/SalvaContaDeEmail/{sessionId}", ResponseFormat = WebMessageFormat.Json, RequestFormat = WebMessageFormat.Json)]
		ApiResponseDTO SalvaContaDeEmail(string sessionId, System.IO.Stream inputStream);

		/// <summary>
		/// Deletion is a POST with the target in the body, not a DELETE verb or an id segment. Only
		/// the session sits in the path, so clients must still send a JSON body.
		/// </summary>
		[OperationContract]
		[WebInvoke(Method = "POST", UriTemplate = "/ExcluiContaDeEmail/{sessionId}", ResponseFormat = WebMessageFormat.Json, RequestFormat = WebMessageFormat.Json)]
		ApiResponseDTO ExcluiContaDeEmail(string sessionId, System.IO.Stream inputStream);


		//// ARQUIVOS ////

		[OperationContract]
		[WebInvoke(Method = "POST", UriTemplate = "/SalvaArquivo/{sessionId}", ResponseFormat = WebMessageFormat.Json, RequestFormat = WebMessageFormat.Json)]
		ApiResponseDTO SalvaArquivo(string sessionId, System.IO.Stream inputStream);

		/// <summary>
		/// Three path variables: GET /DocumentosVinculados/s1/X/42 gives origem "X" and idOrigem
		/// "42". All three segments must be present for the route to match.
		/// </summary>
		[OperationContract]
		[WebInvoke(Method = "GET", UriTemplate = "/DocumentosVinculados/{sessionId}/{origem}/{idOrigem}", ResponseFormat = WebMessageFormat.Json)]
		ApiResponseDTO ListaDocumentosVinculados(string sessionId, string origem, string idOrigem);

		/// <summary>
		/// Listing through POST lets the caller send its filter as a JSON body instead of path
		/// segments. The layout of that body is fixed by the implementation that reads inputStream.
		/// </summary>
		[OperationContract]
		[WebInvoke(Method = "POST", UriTemplate = "/Arquivos/ListaXmlsDeNotasFiscaisDeEntrada/{sessionId}", ResponseFormat = WebMessageFormat.Json, RequestFormat = WebMessageFormat.Json)]
		ApiResponseDTO ListaXmlsDeNotasFiscaisDeEntrada(string sessionId, System.IO.Stream inputStream);

        /// <summary>
        /// Ids are sent in the body here rather than in the path, unlike the GET lookups of this
        /// contract.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "/Arquivos/ListaArquivosUsandoId/{sessionId}", ResponseFormat = WebMessageFormat.Json, RequestFormat = WebMessageFormat.Json)]
        ApiResponseDTO ListaArquivosUsandoId(string sessionId, System.IO.Stream inputStream);

		//// USUÁRIOS ////

		[OperationContract]
		[WebInvoke(Method = "GET", UriTemplate = "/Usuarios/PermissoesDeAcessoAEmpresas/{sessionId}/{idUsuario}", ResponseFormat = WebMessageFormat.Json)]
		ApiResponseDTO ListaPermissoesDeAcessoAEmpresas(string sessionId, string idUsuario);

		/// <summary>
		/// Shares the /Usuarios/PermissoesDeAcessoAEmpresas prefix with the GET listing above. The
		/// two differ by HTTP verb and by the literal Salva segment, so they stay distinct routes.
		/// </summary>
		[OperationContract]
		[WebInvoke(Method = "POST", UriTemplate = "/Usuarios/PermissoesDeAcessoAEmpresas/Salva/{sessionId}", ResponseFormat = WebMessageFormat.Json, RequestFormat = WebMessageFormat.Json)]
		ApiResponseDTO SalvaPermissoesDeAcessoAEmpresas(string sessionId, System.IO.Stream inputStream);

		/// <summary>
		/// This route and the PermissoesDeAcessoAUnidadesDeNegocios listing include a literal Lista
		/// segment. The PermissoesDeAcessoAEmpresas and PermissoesDeAcessoANaturezasDeOperacoes
		/// listings do not, so clients must follow each template exactly.
		/// </summary>
		[OperationContract]
		[WebInvoke(Method = "GET", UriTemplate = "/Usuarios/PermissoesDeAcessoACentrosDeCustos/Lista/{sessionId}/{idUsuario}", ResponseFormat = WebMessageFormat.Json)]
		ApiResponseDTO ListaPermissoesDeAcessoACentrosDeCustos(string sessionId, string idUsuario);

		/// <summary>
		/// The paired GET reads by idUsuario in the path, but this save has only the session in its
		/// path. Whatever identifies the user must therefore be inside the JSON body.
		/// </summary>
		[OperationContract]
		[WebInvoke(Method = "POST", UriTemplate = "/Usuarios/PermissoesDeAcessoACentrosDeCustos/Salva/{sessionId}", ResponseFormat = WebMessageFormat.Json, RequestFormat = WebMessageFormat.Json)]
		ApiResponseDTO SalvaPermissoesDeAcessoACentrosDeCustos(string sessionId, System.IO.Stream inputStream);

		[OperationContract]
		[WebInvoke(Method = "GET", UriTemplate = "/Usuarios/PermissoesDeAcessoAUnidadesDeNegocios/Lista/{sessionId}/{idUsuario}", ResponseFormat = WebMessageFormat.Json)]
		ApiResponseDTO ListaPermissoesDeAcessoAUnidadesDeNegocios(string sessionId, string idUsuario);

		[OperationContract]
		[WebInvoke(Method = "POST", UriTemplate = "/Usuarios/PermissoesDeAcessoAUnidadesDeNegocios/Salva/{sessionId}", ResponseFormat = WebMessageFormat.Json, RequestFormat = WebMessageFormat.Json)]
		ApiResponseDTO SalvaPermissoesDeAcessoAUnidadesDeNegocios(string sessionId, System.IO.Stream inputStream);

		/// <summary>
		/// No Lista segment here: GET /Usuarios/PermissoesDeAcessoANaturezasDeOperacoes/s1/5 binds
		/// idUsuario to "5".
		/// </summary>
		[OperationContract]
		[WebInvoke(Method = "GET", UriTemplate = "/Usuarios/PermissoesDeAcessoANaturezasDeOperacoes/{sessionId}/{idUsuario}", ResponseFormat = WebMessageFormat.Json)]
		ApiResponseDTO ListaPermissoesDeAcessoANaturezasDeOperacoes(string sessionId, string idUsuario);

		[OperationContract]
		[WebInvoke(Method = "POST", UriTemplate = "/Usuarios/PermissoesDeAcessoANaturezasDeOperacoes/Salva/{sessionId}", ResponseFormat = WebMessageFormat.Json, RequestFormat = WebMessageFormat.Json)]
		ApiResponseDTO SalvaPermissoesDeAcessoANaturezasDeOperacoes(string sessionId, System.IO.Stream inputStream);

		//// TRANSAÇÕES ////

		[OperationContract]
		[WebInvoke(Method = "GET", UriTemplate = "/TransacoesRealizadas/ListaPorOrigem/{sessionId}/{tela}/{idOrigem}", ResponseFormat = WebMessageFormat.Json)]
		ApiResponseDTO ListaTransacoesRealizadasDaOrigem(string sessionId, string tela, string idOrigem);

		/// <summary>
		/// Plural counterpart of ListaPorOrigem. A variable number of origins does not fit fixed
		/// path segments, so they come in the POST body, while the single-origin lookup takes tela
		/// and idOrigem from the path.
		/// </summary>
		[OperationContract]
		[WebInvoke(Method = "POST", UriTemplate = "/TransacoesRealizadas/ListaPorOrigens/{sessionId}", ResponseFormat = WebMessageFormat.Json, RequestFormat = WebMessageFormat.Json)]
		ApiResponseDTO ListaTransacoesRealizadasPorOrigens(string sessionId, System.IO.Stream inputStream);

		//// PARÂMETROS DE SISTEMA ////

		[OperationContract]
		[WebInvoke(Method = "POST", UriTemplate = "/ParametrosDeSistema/SalvaDataDeFechamentoContabil/{sessionId}", ResponseFormat = WebMessageFormat.Json, RequestFormat = WebMessageFormat.Json)]
		ApiResponseDTO SalvaDataDeFechamentoContabil(string sessionId, System.IO.Stream inputStream);

		//// NOTIFICAÇÕES ////

		[OperationContract]
		[WebInvoke(Method = "GET", UriTemplate = "/NotificacoesDoSistema/{sessionId}", ResponseFormat = WebMessageFormat.Json)]
		ApiResponseDTO ListaNotificacoesDoSistema(string sessionId);


		//// APROVAÇÕES ////

		[OperationContract]
		[WebInvoke(Method = "POST", UriTemplate = "/Aprovacoes/Lista/{sessionId}", ResponseFormat = WebMessageFormat.Json, RequestFormat = WebMessageFormat.Json)]
		ApiResponseDTO ListaAprovacoes(string sessionId, System.IO.Stream inputStream);

		[OperationContract]
		[WebInvoke(Method = "GET", UriTemplate = "/Aprovacoes/Aprovacao/{sessionId}/{idAprovacao}", ResponseFormat = WebMessageFormat.Json)]
		ApiResponseDTO ConsultaAprovacao(string sessionId, string idAprovacao);

		/// <summary>
		/// Example: /Aprovacoes/UltimaAprovacao/s1/ABC/10 binds codigoDaOperacao to "ABC" and
		/// idOrigem to "10". Unlike ConsultaAprovacao, which keys on one idAprovacao, this lookup
		/// needs both segments.
		/// </summary>
		[OperationContract]
		[WebInvoke(Method = "GET", UriTemplate = "/Aprovacoes/UltimaAprovacao/{sessionId}/{codigoDaOperacao}/{idOrigem}", ResponseFormat = WebMessageFormat.Json)]
		ApiResponseDTO ConsultaUltimaAprovacao(string sessionId, string codigoDaOperacao, string idOrigem);

		/// <summary>
		/// Saving an approval goes through the POST body; the two Consulta routes above read by
		/// path keys instead.
		/// </summary>
		[OperationContract]
		[WebInvoke(Method = "POST", UriTemplate = "/Aprovacoes/SalvaAprovacao/{sessionId}", ResponseFormat = WebMessageFormat.Json, RequestFormat = WebMessageFormat.Json)]
		ApiResponseDTO SalvaAprovacao(string sessionId, System.IO.Stream inputStream);


		//// PERMISSÕES DE USUÁRIOS ////

		[OperationContract]
		[WebInvoke(Method = "POST", UriTemplate = "/Permissoes/SalvaPermissoesPorPerfil/{sessionId}", ResponseFormat = WebMessageFormat.Json, RequestFormat = WebMessageFormat.Json)]
		ApiResponseDTO SalvaPermissoesPorPerfil(string sessionId, System.IO.Stream inputStream);


		//// MODELOS DE EMAIL ////

		[OperationContract]
		[WebInvoke(Method = "GET", UriTemplate = "/ModelosDeEmail/Modelo/{sessionId}/{tipo}/{idEmpresa}", ResponseFormat = WebMessageFormat.Json)]
		ApiResponseDTO ConsultaModeloDeEmail(string sessionId, string tipo, string idEmpresa);


        //// PARÂMETROS DE SISTEMA ////

        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "/ParametrosDeSistema/SalvaParametros/{sessionId}", ResponseFormat = WebMessageFormat.Json, RequestFormat = WebMessageFormat.Json)]
        ApiResponseDTO SalvaParametrosDeSistema(string sessionId, System.IO.Stream inputStream);


        //// PERMISSÕES DE USUÁRIOS ////

        [OperationContract]
        [WebInvoke(Method = "GET", UriTemplate = "/PermissoesDeUsuarios/ContasCorrentes/{sessionId}/{idUsuario}", ResponseFormat = WebMessageFormat.Json)]
        ApiResponseDTO ListaPermissoesDeAcessoAContasCorrentes(string sessionId, string idUsuario);


        //// CERTIFICADOS DIGITAIS ////

        [OperationContract]
        [WebInvoke(Method = "GET", UriTemplate = "/CertificadosDigitais/ChaveDeTransporte/{sessionId}", ResponseFormat = WebMessageFormat.Json)]
        ApiResponseDTO ConsultaChaveDeTransporteDeCertificados(string sessionId);

        /// <summary>
        /// Takes only the session, so no path key narrows this listing.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "GET", UriTemplate = "/CertificadosDigitais/Lista/{sessionId}", ResponseFormat = WebMessageFormat.Json)]
        ApiResponseDTO ListaCertificadosDigitais(string sessionId);

        /// <summary>
        /// The idCertificado path segment selects which certificate's log is returned, as a string.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "GET", UriTemplate = "/CertificadosDigitais/Log/{sessionId}/{idCertificado}", ResponseFormat = WebMessageFormat.Json)]
        ApiResponseDTO ListaLogDeCertificadoDigital(string sessionId, string idCertificado);

        /// <summary>
        /// The upload arrives as the raw POST body stream, and reading and decoding it is left to
        /// the implementation.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "/CertificadosDigitais/Envia/{sessionId}", ResponseFormat = WebMessageFormat.Json, RequestFormat = WebMessageFormat.Json)]
        ApiResponseDTO EnviaCertificadoDigital(string sessionId, System.IO.Stream inputStream);

        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "/CertificadosDigitais/SalvaVinculos/{sessionId}", ResponseFormat = WebMessageFormat.Json, RequestFormat = WebMessageFormat.Json)]
        ApiResponseDTO SalvaVinculosDeCertificadoDigital(string sessionId, System.IO.Stream inputStream);

        /// <summary>
        /// Like ExcluiContaDeEmail, deletion here is a POST that carries its target in the body.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "/CertificadosDigitais/Exclui/{sessionId}", ResponseFormat = WebMessageFormat.Json, RequestFormat = WebMessageFormat.Json)]
        ApiResponseDTO ExcluiCertificadoDigital(string sessionId, System.IO.Stream inputStream);
    }
}
