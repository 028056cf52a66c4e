/*
 * Same ListaSumarios signature as the production reader, but it returns
 * SumarioDeVendasPorAnoDeBalancoDTO lists for the same three ids.
 */
using System.Collections.Generic;

using DataTransfer.DTO;

namespace Domain.interfaces
{
	public interface ISumarioDeVendasPorAnoDeBalancoReader
	{
		List<SumarioDeVendasPorAnoDeBalancoDTO> ListaSumarios(int idEmpresa, int idAnoAgricola, int idCultura);
	}
}
