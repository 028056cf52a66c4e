namespace DataTransfer.Entity
{
	/// <summary>
	/// Property names of CertificadoDigitalEmpresaEntity, passed by its setters to the change notification.
	/// </summary>
	public static class CertificadoDigitalEmpresaBasicDataTransfer
	{
		public const string ID_PROPERTY_NAME = "Id";
		public const string TIMESTAMP_PROPERTY_NAME = "TimeStamp";
		public const string IDCERTIFICADODIGITAL_PROPERTY_NAME = "IdCertificadoDigital";
		public const string IDEMPRESA_PROPERTY_NAME = "IdEmpresa";
	}
}
