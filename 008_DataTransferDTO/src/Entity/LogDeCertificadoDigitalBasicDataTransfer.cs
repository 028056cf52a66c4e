/*
 * Each constant holds the name of one property of the certificate log entity, written in that
 * property's own casing.
 */
namespace DataTransfer.Entity
{
	/// <summary>
	/// Property names of LogDeCertificadoDigitalEntity, passed by its setters to the change notification.
	/// </summary>
	public static class LogDeCertificadoDigitalBasicDataTransfer
	{
		public const string ID_PROPERTY_NAME = "Id";
		public const string TIMESTAMP_PROPERTY_NAME = "TimeStamp";
		/// <summary>
		/// This holds the same text as IDCERTIFICADODIGITAL_PROPERTY_NAME in
		/// CertificadoDigitalEmpresaBasicDataTransfer but is a separate constant, so changing one
		/// leaves the other as it is.
		/// </summary>
		public const string IDCERTIFICADODIGITAL_PROPERTY_NAME = "IdCertificadoDigital";
		public const string DATAEHORA_PROPERTY_NAME = "DataEHora";
		public const string IDUSUARIO_PROPERTY_NAME = "IdUsuario";
		public const string NOMEDOUSUARIO_PROPERTY_NAME = "NomeDoUsuario";
		public const string OPERACAO_PROPERTY_NAME = "Operacao";
		public const string IDEMPRESA_PROPERTY_NAME = "IdEmpresa";
		public const string DESCRICAO_PROPERTY_NAME = "Descricao";
		public const string NOMEDOCOMPUTADOR_PROPERTY_NAME = "NomeDoComputador";
		public const string ENDERECOIP_PROPERTY_NAME = "EnderecoIp";
	}
}
