/*
 * Adds agricultural-data types and IBS/CBS total types to the outbound invoice class.
 * DadosAgropecuariosNFeBO holds either a Defensivos list or a GuiaDeTransito and maps itself to
 * its DTO. IBSCBSTotBO builds a fixed tree of GIBS (with GIBSUF and GIBSMun) and GCBS, all sharing
 * one invoice. Each total is summed over nota.Itens on every read, so it reflects later item
 * changes without any caching.
 */
using DataTransfer.DTO;
using Domain.ContabilidadeGerencial;
using Domain.Estoques;
using Domain.Financeiro;
using System.Collections.Generic;
using System.Linq;

namespace Domain.Vendas
{
	public partial class NotaFiscalDeSaidaBO : BasicBO
	{
		public partial class DadosAgropecuariosNFeBO
		{
			public List<DefensivoBO> Defensivos { get; set; }
			public GuiaDeTransitoBO GuiaDeTransito { get; set; }

			/// <summary>
			/// Tipo is compared with exact literal strings, so any other casing or spelling makes
			/// both flags false.
			/// </summary>
			public bool IsDefensivos => Tipo == "Defensivos";
			public bool IsGuiaDeTransito => Tipo == "Guia de Trânsito";

			public NotaFiscalDeSaidaDTO.DadosAgropecuariosNFeDTO ToDTO()
			{
				// A null GuiaDeTransito or Defensivos stays null in the DTO rather than becoming
				// an empty object or list.
				return new NotaFiscalDeSaidaDTO.DadosAgropecuariosNFeDTO
				{
					Tipo = Tipo,
					GuiaDeTransito = GuiaDeTransito == null ? null : new NotaFiscalDeSaidaDTO.DadosAgropecuariosNFeDTO.GuiaDeTransitoDTO
					{
						Numero = GuiaDeTransito.Numero,
						Tipo = GuiaDeTransito.Tipo,
						Serie = GuiaDeTransito.Serie,
						UFDeEmissao = GuiaDeTransito.UFDeEmissao
					},
					Defensivos = Defensivos?.Select(d => new NotaFiscalDeSaidaDTO.DadosAgropecuariosNFeDTO.DefensivoDTO
					{
						CpfDoResponsavel = d.CpfDoResponsavel,
						NumeroDoReceituario = d.NumeroDoReceituario
					}).ToList()
				};
			}

			public class DefensivoBO
			{
				public string NumeroDoReceituario { get; set; }
				public string CpfDoResponsavel { get; set; }
			}
			public class GuiaDeTransitoBO
			{
				public int Tipo { get; set; }
				public string UFDeEmissao { get; set; }
				public string Serie { get; set; }
				public string Numero { get; set; }
			}
		}

		public class IBSCBSTotBO
		{
			private readonly NotaFiscalDeSaidaBO nota;
			public IBSCBSTotBO(NotaFiscalDeSaidaBO nota)
			{
				this.nota = nota;
				// The child groups are created once here and share this nota reference, so every
				// one of their sums reads the invoice's current items.
				GIBS = new GIBS(nota);
				GCBS = new GCBS(nota);
			}

			/// <summary>
			/// Items whose IbsCbs is null add 0, and an empty item list totals 0. For example,
			/// items with VBC 100.00, null and 50.00 give 150.00.
			/// </summary>
			public decimal VBCIBSCBS => nota.Itens.Sum(i => i.IbsCbs?.VBC ?? 0);
			public GIBS GIBS { get; }
			public GCBS GCBS { get; }
		}

		public class GIBS
		{
			private readonly NotaFiscalDeSaidaBO nota;
			public GIBS(NotaFiscalDeSaidaBO nota)
			{
				this.nota = nota;
				GIBSUF = new GIBSUF(nota);
				GIBSMun = new GIBSMun(nota);
			}

			public GIBSUF GIBSUF { get; }
			public GIBSMun GIBSMun { get; }
			/// <summary>
			/// Uses the same null-as-zero summing as VBCIBSCBS, applied to each item's IBS fields.
			/// </summary>
			public decimal VIBS => nota.Itens.Sum(i => i.IbsCbs?.VIBS ?? 0);
			public decimal VCredPres => nota.Itens.Sum(i => i.IbsCbs?.VCredPresIBS ?? 0);
			public decimal VCredPresCondSus => nota.Itens.Sum(i => i.IbsCbs?.VCredPresCondSusIBS ?? 0);
		}

		public class GIBSUF
		{
			private readonly NotaFiscalDeSaidaBO nota;
			public GIBSUF(NotaFiscalDeSaidaBO nota)
			{
				this.nota = nota;
			}

			public decimal VDif => nota.Itens.Sum(i => i.IbsCbs?.VDifIBSUF ?? 0);
			public decimal VDevTrib => nota.Itens.Sum(i => i.IbsCbs?.VDevTribIBSUF ?? 0);
			public decimal VIBSUF => nota.Itens.Sum(i => i.IbsCbs?.VIBSUF ?? 0);
		}

		public class GIBSMun
		{
			private readonly NotaFiscalDeSaidaBO nota;
			public GIBSMun(NotaFiscalDeSaidaBO nota)
			{
				this.nota = nota;
			}

			public decimal VDif => nota.Itens.Sum(i => i.IbsCbs?.VDifIBSMun ?? 0);
			public decimal VDevTrib => nota.Itens.Sum(i => i.IbsCbs?.VDevTribIBSMun ?? 0);
			public decimal VIBSMun => nota.Itens.Sum(i => i.IbsCbs?.VIBSMun ?? 0);
		}

		/// <summary>
		/// GCBS holds no state or sub-groups beyond the shared nota. Its sums differ from those in
		/// GIBS only in the item fields they read.
		/// </summary>
		public class GCBS
		{
			private readonly NotaFiscalDeSaidaBO nota;
			public GCBS(NotaFiscalDeSaidaBO nota)
			{
				this.nota = nota;
			}

			public decimal VDif => nota.Itens.Sum(i => i.IbsCbs?.VDifCBS ?? 0);
			public decimal VDevTrib => nota.Itens.Sum(i => i.IbsCbs?.VDevTribCBS ?? 0);
			public decimal VCBS => nota.Itens.Sum(i => i.IbsCbs?.VCBS ?? 0);
			public decimal VCredPres => nota.Itens.Sum(i => i.IbsCbs?.VCredPresCBS ?? 0);
			public decimal VCredPresCondSus => nota.Itens.Sum(i => i.IbsCbs?.VCredPresCondSusCBS ?? 0);
		}
	}
}
