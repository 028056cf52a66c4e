using System.Collections.Generic;
using DataTransfer.DTO;

namespace Domain.interfaces
{
	/// <summary>
	/// Read contract for production summaries by month of one harvest year, filtered by company,
	/// harvest year and crop.
	/// </summary>
	public interface ISumarioDeProducaoPorMesReader
	{
		/// <summary>
		/// The month before the harvest year's starting month, which closes the harvest year.
		/// </summary>
		int MesDeReferencia { get; }

		List<SumarioDeProducaoPorMesDTO> ListaSumarios(int idEmpresa, int idAnoAgricola, int idCultura);
	}
}
