/*
 * Declares the contract for fetching SumarioDeProducaoPorAnoDeBalancoDTO lists selected by the
 * idEmpresa, idAnoAgricola and idCultura values.
 */
using System.Collections.Generic;
using DataTransfer.DTO;

namespace Domain.interfaces
{
	public interface ISumarioDeProducaoPorAnoDeBalancoReader
	{
		List<SumarioDeProducaoPorAnoDeBalancoDTO> ListaSumarios(int idEmpresa, int idAnoAgricola, int idCultura);
	}
}
