/*
 * Each constant holds the name of one property of the certificate entity, so setters can name the
 * changed property without writing the text themselves; each value keeps the property's own
 * casing, which the upper-case constant name does not show.
 */
namespace DataTransfer.Entity
{
	/// <summary>
	/// Property names of CertificadoDigitalEntity, passed by its setters to the change notification.
	/// </summary>
	public static class CertificadoDigitalBasicDataTransfer
	{
		/// <summary>
		/// These values are const, so they are compiled into every assembly that reads them, and a
		/// changed value takes effect there only after that assembly is rebuilt.
		/// </summary>
		public const string ID_PROPERTY_NAME = "Id";
		/// <summary>
		/// Id and TimeStamp have the same two values in each of these property-name classes.
		/// </summary>
		public const string TIMESTAMP_PROPERTY_NAME = "TimeStamp";
		public const string CNPJCPFTITULAR_PROPERTY_NAME = "CnpjCpfTitular";
		public const string NOMEDOTITULAR_PROPERTY_NAME = "NomeDoTitular";
		public const string EMISSOR_PROPERTY_NAME = "Emissor";
		public const string NUMERODESERIE_PROPERTY_NAME = "NumeroDeSerie";
		public const string THUMBPRINT_PROPERTY_NAME = "Thumbprint";
		public const string VALIDODE_PROPERTY_NAME = "ValidoDe";
		public const string VALIDOATE_PROPERTY_NAME = "ValidoAte";
		public const string PFXCIFRADO_PROPERTY_NAME = "PfxCifrado";
		public const string SENHACIFRADA_PROPERTY_NAME = "SenhaCifrada";
		public const string CHAVECIFRADA_PROPERTY_NAME = "ChaveCifrada";
		public const string THUMBPRINTKEK_PROPERTY_NAME = "ThumbprintKek";
		public const string VERSAODOTERMODECIENCIA_PROPERTY_NAME = "VersaoDoTermoDeCiencia";
		public const string DATADEINCLUSAO_PROPERTY_NAME = "DataDeInclusao";
		public const string IDUSUARIOINCLUSAO_PROPERTY_NAME = "IdUsuarioInclusao";
		public const string DATADEEXCLUSAO_PROPERTY_NAME = "DataDeExclusao";
		public const string IDUSUARIOEXCLUSAO_PROPERTY_NAME = "IdUsuarioExclusao";
	}
}
