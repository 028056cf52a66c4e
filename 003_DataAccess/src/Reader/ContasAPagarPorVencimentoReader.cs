/*
 * Builds a payables report grouped by due date. Lista keeps the filter and the report in instance
 * fields, so each call replaces the previous report. It then runs three steps in order:
 * montaDetalhes, then the group summaries, then the grand total. The group step reads the rows
 * already in Details, and the total sums the group headers that step creates, so the order cannot
 * change.
 */
using System;
using System.Collections.Generic;
using DataTransfer.DTO;
using System.Linq;

namespace DataAccess.Reader
{
	public partial class ContasAPagarPorVencimentoReader : BasicReader
	{
		private FiltroDeContasAPagarPorVencimentoDTO filtro;
		private ContasAPagarPorVencimentoDTO relatorio;
		public ContasAPagarPorVencimentoDTO Lista(FiltroDeContasAPagarPorVencimentoDTO filtro)
		{
			this.filtro = filtro;
			relatorio = new ContasAPagarPorVencimentoDTO()
			{
				Details = new List<ContasAPagarPorVencimentoDTO.Item>(),
			};
			montaDetalhes();
			montaSumariosDosGrupos();
			montaSumarioGeral();

			return relatorio;
		}
		/// <summary>
		/// Rebuilds Details with a header row before each run of consecutive rows sharing a due
		/// date. For example, dates A, A, B with values 10, 5, 7 become: header A 15, row, row,
		/// header B 7, row. Equal dates that are not adjacent open separate groups.
		/// </summary>
		private void montaSumariosDosGrupos()
		{
			var detalhes = relatorio.Details;
			ContasAPagarPorVencimentoDTO.Item grupo = null;
			relatorio.Details = new List<ContasAPagarPorVencimentoDTO.Item>();
			foreach (var detalhe in detalhes)
			{
				// The first row always opens a group, so rows with no due date still open a
				// group, captioned with an empty string.
				if (grupo == null || !detalhe.DataVencimento.Equals(grupo.DataVencimento))
				{
					grupo = new ContasAPagarPorVencimentoDTO.Item()
					{
						IsGroupSummary =  true,
						IsCollapsed =  true,
						Caption = detalhe.DataVencimento.HasValue ? detalhe.DataVencimento.Value.ToString("dd/MM/yyyy") : string.Empty,
						DataVencimento = detalhe.DataVencimento,
						Valor = 0,
					};
					relatorio.Details.Add(grupo);
				}
				grupo.Valor += detalhe.Valor;
				relatorio.Details.Add(detalhe);
			}
		}
		private void montaSumarioGeral()
		{
			var sumario = new ContasAPagarPorVencimentoDTO.Item()
			{
				Caption = "TOTAL",
				IsSummary = true,
				Valor = 0,
			};
			relatorio.Details.Add(sumario);
			// Only group headers are summed, so detail rows are not counted twice. The TOTAL row
			// itself is excluded because it is flagged IsSummary, not IsGroupSummary.
			sumario.Valor = relatorio.Details
				.Where(detail => detail.IsGroupSummary)
				.Select(detail => detail.Valor)
				.Sum();
		}
	}
}
