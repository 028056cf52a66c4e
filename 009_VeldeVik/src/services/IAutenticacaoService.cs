/*
 * WCF authentication contract: Autentica returns a Session from credentials,
 * AutenticaAplicacaoCliente returns a string, and the two EncerraSessao operations take a
 * sessionId, the user variant also receiving preferences.
 */
using System.Collections.Generic;
using System.ServiceModel;
using DataTransfer.DTO;
using Domain.dto;

namespace VeldeVik.services {
	[ServiceContract]
	public interface IAutenticacaoService
	{
		[OperationContract]
		string ConsultaVersaoDoServico();

		[OperationContract]
		Session Autentica(CredenciaisDeUsuario credenciais, bool forcarNovaSessao);

		[OperationContract]
		string AutenticaAplicacaoCliente(CredenciaisDeUsuario credenciais);

		[OperationContract]
		void EncerraSessao(string sessionId, List<PreferenciaDeUsuarioDTO> preferenciasDoUsuario);

		[OperationContract]
		void EncerraSessaoDeAplicacaoCliente(string sessionId);
	}
}
