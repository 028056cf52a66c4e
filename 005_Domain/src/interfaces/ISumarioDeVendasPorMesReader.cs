namespace Domain.interfaces
{
	/// <summary>
	/// Read contract for sales summaries by month of one harvest year.
	/// </summary>
	public interface ISumarioDeVendasPorMesReader
	{
		/// <summary>
		/// The month before the harvest year's starting month, which closes the harvest year.
		/// </summary>
		int MesDeReferencia { get; }
	}
}
