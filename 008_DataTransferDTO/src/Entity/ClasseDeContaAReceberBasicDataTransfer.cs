namespace DataTransfer.Entity
{
	/// <summary>
	/// Property names of ClasseDeContaAReceberEntity, passed by its setters to the change notification.
	/// </summary>
	public static class ClasseDeContaAReceberBasicDataTransfer
	{
		public const string ID_PROPERTY_NAME = "Id";
		public const string TIMESTAMP_PROPERTY_NAME = "TimeStamp";
		public const string NOME_PROPERTY_NAME = "Nome";
		public const string DIASINICIAL_PROPERTY_NAME = "DiasInicial";
		public const string DIASFINAL_PROPERTY_NAME = "DiasFinal";
	}
}
