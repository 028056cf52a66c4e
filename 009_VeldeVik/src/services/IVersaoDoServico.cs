using System.ServiceModel;

namespace VeldeVik.services
{
	/// <summary>
	/// The contract of the hosts of Service.initHosts whose operations belong to the larger
	/// program: they answer only the version check IAutenticacaoService documents.
	/// </summary>
	[ServiceContract]
	public interface IVersaoDoServico
	{
		/// <summary>
		/// Needs no session, so clients can check the version before they log in; the same
		/// answer as AutenticacaoService.
		/// </summary>
		[OperationContract]
		string ConsultaVersaoDoServico();
	}
}
