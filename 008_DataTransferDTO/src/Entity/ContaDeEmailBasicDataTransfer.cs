/*
 * Each constant holds the name of one property of the e-mail account entity; ServidorSMTP and
 * IsSslHabilitado keep mixed casing that their upper-case constant names hide.
 */
namespace DataTransfer.Entity
{
	/// <summary>
	/// Property names of ContaDeEmailEntity, passed by its setters to the change notification.
	/// </summary>
	public static class ContaDeEmailBasicDataTransfer
	{
		/// <summary>
		/// Id and TimeStamp carry the same values here as in the other property-name classes.
		/// </summary>
		public const string ID_PROPERTY_NAME = "Id";
		public const string TIMESTAMP_PROPERTY_NAME = "TimeStamp";
		public const string DESCRICAO_PROPERTY_NAME = "Descricao";
		public const string SERVIDORSMTP_PROPERTY_NAME = "ServidorSMTP";
		public const string PORTA_PROPERTY_NAME = "Porta";
		public const string DOMINIO_PROPERTY_NAME = "Dominio";
		public const string USUARIO_PROPERTY_NAME = "Usuario";
		public const string SENHA_PROPERTY_NAME = "Senha";
		public const string ISSSLHABILITADO_PROPERTY_NAME = "IsSslHabilitado";
		public const string TOKEN_PROPERTY_NAME = "Token";
		public const string EMAILPARARESPOSTA_PROPERTY_NAME = "EmailParaResposta";
	}
}
