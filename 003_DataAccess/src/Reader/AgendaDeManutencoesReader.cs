using System;
using System.Linq;
using DataAccess.Entity;
using DataTransfer.DTO;

namespace DataAccess.Reader
{
	/// <summary>
	/// The fleet's maintenance agenda as the screen shows it.
	/// </summary>
	public class AgendaDeManutencoesReader : BasicReader
	{
		/// <summary>
		/// The maintenances due in the filter's period (either end may be open), of its fixed-asset
		/// item when given, only the pending ones when asked, by due date. A pending maintenance
		/// due before today is late.
		/// </summary>
		public AgendaDeManutencoesDTO ConsultaAgenda(FiltroDaAgendaDeManutencoesDTO filtro)
		{
			IQueryable<ManutencaoAgendadaEntity> manutencoes = Db.GetTable<ManutencaoAgendadaEntity>();
			if (filtro.DataInicial.HasValue)
			{
				var inicio = filtro.DataInicial.Value.Date;
				manutencoes = manutencoes.Where(m => m.DataPrevista >= inicio);
			}
			if (filtro.DataFinal.HasValue)
			{
				var fim = filtro.DataFinal.Value.Date.AddDays(1);
				manutencoes = manutencoes.Where(m => m.DataPrevista < fim);
			}
			if (filtro.IdItemDeImobilizado.HasValue)
			{
				var idItem = filtro.IdItemDeImobilizado.Value;
				manutencoes = manutencoes.Where(m => m.IdItemDeImobilizado == idItem);
			}
			if (filtro.IsSomentePendentes)
			{
				manutencoes = manutencoes.Where(m => m.DataRealizada == null);
			}

			var hoje = DateTime.Today;
			return new AgendaDeManutencoesDTO
			{
				Manutencoes = manutencoes.OrderBy(m => m.DataPrevista).ThenBy(m => m.Id)
					.Select(m => new AgendaDeManutencoesDTO.Manutencao
					{
						Id = m.Id,
						IdRegraDeManutencao = m.IdRegraDeManutencao,
						IdItemDeImobilizado = m.IdItemDeImobilizado,
						Descricao = m.Descricao,
						DataPrevista = m.DataPrevista,
						DataRealizada = m.DataRealizada,
						IsAtrasada = m.DataRealizada == null && m.DataPrevista < hoje
					}).ToList()
			};
		}
	}
}
