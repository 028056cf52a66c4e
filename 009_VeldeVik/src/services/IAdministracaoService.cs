/*
 * Declares the administration WCF contract that works with typed arguments rather than HTTP
 * routes. No WebInvoke attributes are present, so WCF dispatches operations by name and serializes
 * their DTO, entity, collection and int parameters itself. Every operation takes sessionId as its
 * first argument. The operations span users, profiles and their permissions, system parameters,
 * document types, folders and files, tags, e-mail templates and a cache refresh.
 */
using System.Collections.Generic;
using System.ServiceModel;
using DataTransfer.DTO;
using DataTransfer.Proxy;
using Domain.entity;
using Domain.dto;


namespace VeldeVik.services {
	/// <summary>
	/// None of these operations sets IsOneWay, so even the void ones are request-reply. Callers
	/// wait for completion and receive any fault the implementation raises.
	/// </summary>
	[ServiceContract]
	public interface IAdministracaoService
	{
		//// ELEMENTOS DE INTERFACE ////

		[OperationContract]
		IEnumerable<ElementoDeInterfaceDTO> ListaElementosDeInterface(string sessionId);


		//// PERMISSÕES POR PERFIL ////

		[OperationContract]
		PermissoesPorPerfilDTO ConsultaArvoreDePermissoesPorPerfil(string sessionId);


		//// PERMISSÕES POR FUNCIONALIDADE ////

		[OperationContract]
		PermissoesPorFuncionalidadeDTO ConsultaArvoreDePermissoesPorFuncionalidade(string sessionId);

		/// <summary>
		/// idPerfil is a typed int here, unlike the string path ids of the JSON contract, so no
		/// parsing step sits between caller and implementation.
		/// </summary>
		[OperationContract]
		List<PermissaoPorFuncionalidadeDTO> ListaPermissoesDoPerfil(string sessionId, int idPerfil);

		[OperationContract]
		void SalvaPermissoesPorFuncionalidade(string sessionId, PermissoesPorFuncionalidadeDTO permissoes);

		[OperationContract]
		PermissaoPorFuncionalidadeDTO ConsultaPermissao(string sessionId, int idPerfil, int idElementoDeInterface);

		[OperationContract]
		void RevertePermissoesPorFuncionalidade(string sessionId);


		//// USUÁRIOS ////

		[OperationContract]
		List<UsuarioDTO> ListaUsuarios(string sessionId);

		[OperationContract]
		List<UsuarioDTO> ListaUsuariosAtivosComPermissao(string sessionId, int idEmpresa, int idElementoDeInterface);

		[OperationContract]
		UsuarioDTO ConsultaUsuario(string sessionId, int id);

		/// <summary>
		/// Returns an IdentificadorDTO, the same type returned by SalvaPerfil,
		/// SalvaParametroDeSistema, SalvaArquivo, SalvaTag and
		/// SalvaPropriedadesDeDocumentoCompartilhado.
		/// </summary>
		[OperationContract]
		IdentificadorDTO SalvaUsuario(string sessionId, UsuarioDTO usuarioDTO);

		[OperationContract]
		void ExcluiUsuario(string sessionId, int id);
		
		[OperationContract]
		void AlteraSenhaDeUsuario(string sessionId, int idUsuario, string novaSenha);


		//// PERFIS ////

		[OperationContract]
		List<PerfilDTO> ListaPerfis(string sessionId);

		[OperationContract]
		PerfilDTO ConsultaPerfil(string sessionId, int id);

		[OperationContract]
		IdentificadorDTO SalvaPerfil(string sessionId, PerfilDTO perfilDTO);

		[OperationContract]
		void ExcluiPerfil(string sessionId, int idPerfil);


		//// PARÂMETROS DE SISTEMA ////

		[OperationContract]
		ParametroDeSistemaDTO ConsultaParametroDeSistema(string sessionId, int id);

		/// <summary>
		/// An alternative to ConsultaParametroDeSistema that looks up by the nome string instead of
		/// an int id.
		/// </summary>
		[OperationContract]
		ParametroDeSistemaDTO ConsultaParametroDeSistemaPorNome(string sessionId, string nome);

		[OperationContract]
		List<ParametroDeSistemaDTO> ListaParametrosDeSistema(string sessionId);

		[OperationContract]
		IdentificadorDTO SalvaParametroDeSistema(string sessionId, ParametroDeSistemaDTO parametroDTO);

		[OperationContract]
		void SalvaParametrosDasRetencoesDeImpostos(string sessionId, ParametrosDasRetencoesDeImpostosDTO parametros);

		/// <summary>
		/// Unlike SalvaParametroDeSistema, which takes a whole DTO, this takes the parameter's nome
		/// and valor as plain strings and returns a byte array.
		/// </summary>
		[OperationContract]
		byte[] AtualizaParametroDeSistema(string sessionId, string nome, string valor);


		//// TIPOS DE DOCUMENTOS ////

		[OperationContract]
		TipoDeDocumento ConsultaTipoDeDocumento(string sessionId, int id);

		[OperationContract]
		IEnumerable<TipoDeDocumento> ListaTiposDeDocumentos(string sessionId);

		/// <summary>
		/// Accepts and returns the Domain.entity TipoDeDocumento itself rather than a DTO, so that
		/// class's serializable members are part of this contract's wire shape.
		/// </summary>
		[OperationContract]
		TipoDeDocumento SalvaTipoDeDocumento(string sessionId, TipoDeDocumento tipoDeDocumento);

		/// <summary>
		/// The one delete in this contract that returns a value, a bool; ExcluiUsuario,
		/// ExcluiPerfil, ExcluiPasta, ExcluiArquivos and ExcluiTag return void.
		/// </summary>
		[OperationContract]
		bool ExcluiTipoDeDocumento(string sessionId, int id);


		//// PASTAS E DOCUMENTOS ////

		[OperationContract]
		List<PastaProxy> ListaPastas(string sessionId);

		/// <summary>
		/// ListaPastas returns PastaProxy items while this lookup returns a PastaDTO, so listing
		/// and detail use different shapes.
		/// </summary>
		[OperationContract]
		PastaDTO ConsultaPasta(string sessionId, int idPasta);

		[OperationContract]
		PastaDTO SalvaPasta(string sessionId, PastaDTO pasta);

		[OperationContract]
		void ExcluiPasta(string sessionId, int idPasta);

		[OperationContract]
		List<PastaDTO.Permissao> ListaPermissoesPadraoDePasta(string sessionId);

		[OperationContract]
		List<ArquivoDTO> ListaArquivos(string sessionId, int idEstrutura);

		[OperationContract]
		ArquivoDTO ConsultaArquivo(string sessionId, int idArquivo);

		[OperationContract]
		PropriedadesDeDocumentoCompartilhadoDTO ConsultaPropriedadesDeDocumentoCompartilhado(string sessionId, int idArquivo);

		[OperationContract]
		IdentificadorDTO SalvaArquivo(string sessionId, ArquivoDTO arquivo);

		/// <summary>
		/// Batch counterpart of SalvaArquivo that returns a List of IdentificadorDTO. IEnumerable
		/// parameters are serialized as plain sequences, so generated client proxies may expose
		/// them as arrays or lists.
		/// </summary>
		[OperationContract]
		List<IdentificadorDTO> SalvaArquivos(string sessionId, IEnumerable<ArquivoDTO> arquivos);

		[OperationContract]
		IdentificadorDTO SalvaPropriedadesDeDocumentoCompartilhado(string sessionId, PropriedadesDeDocumentoCompartilhadoDTO propriedades);

		[OperationContract]
		void AlteraPastaDeDocumentosCompartilhados(string sessionId, IEnumerable<int> idsArquivos, int idPasta);

		[OperationContract]
		void ExcluiArquivos(string sessionId, IEnumerable<int> idsArquivos);

		/// <summary>
		/// Combines the file ids, an origem string with a list of idsOrigens, and a target idPasta
		/// in one call.
		/// </summary>
		[OperationContract]
		void ReanexaArquivos(string sessionId, IEnumerable<int> idsArquivos, string origem, List<int> idsOrigens, int idPasta);


		//// BOLETINS DE VERSÕES ////

		[OperationContract]
		List<BoletimDeVersaoDTO> ListaBoletinsDeVersoes(string sessionId);

		[OperationContract]
		void RegistraVisualizacaoDeBoletinsDeVersao(string sessionId, List<int> idsBoletins);


		//// SINCRONIZAÇÃO COM AS PREFERENCIAS DE USUÁRIOS E PERMISSOES ////

		[OperationContract]
		PermissoesEPreferenciasDTO ConsultaPermissoesEPreferencias(string sessionId);


		//// CACHE ////

		[OperationContract]
		void AtualizaCache(string sessionId);
		
		
		//// TAGS ////

		[OperationContract]
		List<TagDTO> ListaTags(string sessionId);

		/// <summary>
		/// A second tag listing that returns TagProxy items instead of the TagDTO of ListaTags.
		/// </summary>
		[OperationContract]
		List<TagProxy> ListaTagsProxy(string sessionId);

		[OperationContract]
		TagDTO ConsultaTag(string sessionId, int idTag);

		[OperationContract]
		IdentificadorDTO SalvaTag(string sessionId, TagDTO tag);

		[OperationContract]
		void ExcluiTag(string sessionId, int idTag);


		//// EMAIL ////

		[OperationContract]
		List<ModeloDeEmailDTO> ListaModelosDeEmail(string sessionId);


		//// PERMISSÕES DE USUÁRIOS ////

		[OperationContract]
		PermissoesDeAcessoALocaisDeArmazenagemDTO ListaPermissoesDeAcessoALocaisDeArmazenagem(string sessionId, int idUsuario);

		[OperationContract]
		PermissoesDeAcessoAGranjasDTO ListaPermissoesDeAcessoAGranjas(string sessionId, int idUsuario);

		/// <summary>
		/// The matching listing, ListaPermissoesDeAcessoAContasCorrentes, is declared in
		/// IAdministracaoAPIService as a GET route with a string idUsuario. Saving takes a typed
		/// DTO here instead.
		/// </summary>
		[OperationContract]
		void SalvaPermissoesDeAcessoAContasCorrentes(string sessionId, PermissoesDeAcessoAContasCorrentesDTO permissoesDTO);

		[OperationContract]
		void SalvaPermissoesDeAcessoALocaisDeArmazenagem(string sessionId, PermissoesDeAcessoALocaisDeArmazenagemDTO permissoesDTO);
	}
}
