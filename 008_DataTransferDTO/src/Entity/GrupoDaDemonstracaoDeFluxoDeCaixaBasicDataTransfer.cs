namespace DataTransfer.Entity
{
	/// <summary>
	/// Property names of GrupoDaDemonstracaoDeFluxoDeCaixaEntity, passed by its setters to the change notification.
	/// </summary>
	public static class GrupoDaDemonstracaoDeFluxoDeCaixaBasicDataTransfer
	{
		public const string ID_PROPERTY_NAME = "Id";
		public const string TIMESTAMP_PROPERTY_NAME = "TimeStamp";
		public const string NOME_PROPERTY_NAME = "Nome";
	}
}
