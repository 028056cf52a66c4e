namespace DataTransfer.Entity
{
	/// <summary>
	/// Property names of ContaDaDemonstracaoDeFluxoDeCaixaEntity, passed by its setters to the change notification.
	/// </summary>
	public static class ContaDaDemonstracaoDeFluxoDeCaixaBasicDataTransfer
	{
		public const string ID_PROPERTY_NAME = "Id";
		public const string TIMESTAMP_PROPERTY_NAME = "TimeStamp";
		public const string IDGRUPO_PROPERTY_NAME = "IdGrupo";
		public const string NOME_PROPERTY_NAME = "Nome";
	}
}
