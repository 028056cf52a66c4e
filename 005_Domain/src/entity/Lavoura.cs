/*
 * Maps one planted-field row: its place (farm, plot, cost centre, company), its season, the crop
 * and variety, the seeding figures, the harvest progress and the planting dates. Every setter
 * compares against the stored value and raises PropertyChanged only on a difference, so assigning
 * the same value twice notifies once. The entity holds the numbers as given and derives none of
 * them from the others.
 */
using System;
using System.Data.Linq.Mapping;

namespace Domain.entity
{
	/// <summary>
	/// Mapping of the Lavoura table (planted fields): one crop on one plot in one agricultural year
	/// and season, with its cost centre, seeding data and situation. Read by the older readers and
	/// written by LavouraRepository.
	/// </summary>
	[Table(Name = "Lavoura")]
	public class Lavoura : BasicEntity
	{
		[Column(IsPrimaryKey = true, IsDbGenerated = true)]
		public override int Id
		{
			get => mId;
			set
			{
				if (mId == value) return;
				mId = value;
				NotifyPropertyChanged(nameof(Id));
			}
		}

		[Column(IsVersion = true)]
		public override byte[] TimeStamp
		{
			get => mTimeStamp;
			set
			{
				if (Equals(mTimeStamp, value)) return;
				mTimeStamp = value;
				NotifyPropertyChanged(nameof(TimeStamp));
			}
		}

		[Column]
		public int IdAnoAgricola
		{
			get => mIdAnoAgricola;
			set
			{
				if (mIdAnoAgricola == value) return;
				mIdAnoAgricola = value;
				NotifyPropertyChanged(nameof(IdAnoAgricola));
			}
		}

		[Column]
		public string Safra
		{
			get => mSafra;
			set
			{
				if (String.Equals(mSafra, value, StringComparison.Ordinal)) return;
				mSafra = value;
				NotifyPropertyChanged(nameof(Safra));
			}
		}

		[Column]
		public int IdFazenda
		{
			get => mIdFazenda;
			set
			{
				if (mIdFazenda == value) return;
				mIdFazenda = value;
				NotifyPropertyChanged(nameof(IdFazenda));
			}
		}

		[Column]
		public int IdTalhao
		{
			get => mIdTalhao;
			set
			{
				if (mIdTalhao == value) return;
				mIdTalhao = value;
				NotifyPropertyChanged(nameof(IdTalhao));
			}
		}

		[Column]
		public int IdCentroDeCusto
		{
			get => mIdCentroDeCusto;
			set
			{
				if (mIdCentroDeCusto == value) return;
				mIdCentroDeCusto = value;
				NotifyPropertyChanged(nameof(IdCentroDeCusto));
			}
		}

		/// <summary>
		/// Decimal equality compares numeric value, not scale. With Area at 10.5, setting 10.50 is
		/// treated as no change, so the stored value keeps its one decimal place and no
		/// notification is raised.
		/// </summary>
		[Column]
		public decimal Area
		{
			get => mArea;
			set
			{
				if (mArea == value) return;
				mArea = value;
				NotifyPropertyChanged(nameof(Area));
			}
		}

		[Column]
		public int OrdemDePlantio
		{
			get => mOrdemDePlantio;
			set
			{
				if (mOrdemDePlantio == value) return;
				mOrdemDePlantio = value;
				NotifyPropertyChanged(nameof(OrdemDePlantio));
			}
		}

		/// <summary>
		/// TipoDeCultura is text compared ordinally, alongside the numeric IdCultura. The two are
		/// set separately and nothing links them.
		/// </summary>
		[Column]
		public string TipoDeCultura
		{
			get => mTipoDeCultura;
			set
			{
				if (String.Equals(mTipoDeCultura, value, StringComparison.Ordinal)) return;
				mTipoDeCultura = value;
				NotifyPropertyChanged(nameof(TipoDeCultura));
			}
		}

		[Column]
		public int IdCultura
		{
			get => mIdCultura;
			set
			{
				if (mIdCultura == value) return;
				mIdCultura = value;
				NotifyPropertyChanged(nameof(IdCultura));
			}
		}

		/// <summary>
		/// Equals on two nullable ints compares their values after boxing. Null against null is no
		/// change, null against 5 is a change, and 5 against 5 is no change.
		/// </summary>
		[Column]
		public int? IdVariedade
		{
			get => mIdVariedade;
			set
			{
				if (Equals(mIdVariedade, value)) return;
				mIdVariedade = value;
				NotifyPropertyChanged(nameof(IdVariedade));
			}
		}

		[Column]
		public int Populacao
		{
			get => mPopulacao;
			set
			{
				if (mPopulacao == value) return;
				mPopulacao = value;
				NotifyPropertyChanged(nameof(Populacao));
			}
		}

		[Column]
		public int Pms
		{
			get => mPms;
			set
			{
				if (mPms == value) return;
				mPms = value;
				NotifyPropertyChanged(nameof(Pms));
			}
		}

		/// <summary>
		/// Germinacao can be null, unlike Populacao and Pms, which hold 0 when never set.
		/// </summary>
		[Column]
		public int? Germinacao
		{
			get => mGerminacao;
			set
			{
				if (Equals(mGerminacao, value)) return;
				mGerminacao = value;
				NotifyPropertyChanged(nameof(Germinacao));
			}
		}

		[Column]
		public decimal CoeficienteDeAjuste
		{
			get => mCoeficienteDeAjuste;
			set
			{
				if (mCoeficienteDeAjuste == value) return;
				mCoeficienteDeAjuste = value;
				NotifyPropertyChanged(nameof(CoeficienteDeAjuste));
			}
		}

		[Column]
		public decimal QuantidadeUnitariaDeSementes
		{
			get => mQuantidadeUnitariaDeSementes;
			set
			{
				if (mQuantidadeUnitariaDeSementes == value) return;
				mQuantidadeUnitariaDeSementes = value;
				NotifyPropertyChanged(nameof(QuantidadeUnitariaDeSementes));
			}
		}

		/// <summary>
		/// QuantidadeTotalDeSementes is stored, not computed. Changing Area or
		/// QuantidadeUnitariaDeSementes leaves it unchanged and raises a notification only for the
		/// property actually set.
		/// </summary>
		[Column]
		public decimal QuantidadeTotalDeSementes
		{
			get => mQuantidadeTotalDeSementes;
			set
			{
				if (mQuantidadeTotalDeSementes == value) return;
				mQuantidadeTotalDeSementes = value;
				NotifyPropertyChanged(nameof(QuantidadeTotalDeSementes));
			}
		}

		[Column]
		public decimal Produtividade
		{
			get => mProdutividade;
			set
			{
				if (mProdutividade == value) return;
				mProdutividade = value;
				NotifyPropertyChanged(nameof(Produtividade));
			}
		}

		[Column]
		public int IdEmpresa
		{
			get => mIdEmpresa;
			set
			{
				if (mIdEmpresa == value) return;
				mIdEmpresa = value;
				NotifyPropertyChanged(nameof(IdEmpresa));
			}
		}

		/// <summary>
		/// Situacao is a bool column here, unlike the string Situacao of the contract mapping, so
		/// true and false are its only states.
		/// </summary>
		[Column]
		public bool Situacao
		{
			get => mSituacao;
			set
			{
				if (mSituacao == value) return;
				mSituacao = value;
				NotifyPropertyChanged(nameof(Situacao));
			}
		}

		/// <summary>
		/// PercentagemColhida is stored as given; the setter enforces no range such as 0 to 100.
		/// </summary>
		[Column]
		public decimal PercentagemColhida
		{
			get => mPercentagemColhida;
			set
			{
				if (mPercentagemColhida == value) return;
				mPercentagemColhida = value;
				NotifyPropertyChanged(nameof(PercentagemColhida));
			}
		}

		/// <summary>
		/// The three planting dates are nullable and set independently, and nothing keeps
		/// DataDePlantioInicial before DataDePlantioFinal or DataMedia between them. Equals on the
		/// boxed DateTime compares ticks only, so changing just the Kind of an equal instant raises
		/// nothing and keeps the old Kind.
		/// </summary>
		[Column]
		public DateTime? DataDePlantioInicial
		{
			get => mDataDePlantioInicial;
			set
			{
				if (Equals(mDataDePlantioInicial, value)) return;
				mDataDePlantioInicial = value;
				NotifyPropertyChanged(nameof(DataDePlantioInicial));
			}
		}

		[Column]
		public DateTime? DataDePlantioFinal
		{
			get => mDataDePlantioFinal;
			set
			{
				if (Equals(mDataDePlantioFinal, value)) return;
				mDataDePlantioFinal = value;
				NotifyPropertyChanged(nameof(DataDePlantioFinal));
			}
		}

		[Column]
		public DateTime? DataMedia
		{
			get => mDataMedia;
			set
			{
				if (Equals(mDataMedia, value)) return;
				mDataMedia = value;
				NotifyPropertyChanged(nameof(DataMedia));
			}
		}

		/// <summary>
		/// Backing fields start at their defaults: 0 for numbers, false for the bool, and null for
		/// strings, nullable values and the row version.
		/// </summary>
		private int mId;
		private byte[] mTimeStamp;
		private int mIdAnoAgricola;
		private string mSafra;
		private int mIdFazenda;
		private int mIdTalhao;
		private int mIdCentroDeCusto;
		private decimal mArea;
		private int mOrdemDePlantio;
		private string mTipoDeCultura;
		private int mIdCultura;
		private int? mIdVariedade;
		private int mPopulacao;
		private int mPms;
		private int? mGerminacao;
		private decimal mCoeficienteDeAjuste;
		private decimal mQuantidadeUnitariaDeSementes;
		private decimal mQuantidadeTotalDeSementes;
		private decimal mProdutividade;
		private int mIdEmpresa;
		private bool mSituacao;
		private decimal mPercentagemColhida;
		private DateTime? mDataDePlantioInicial;
		private DateTime? mDataDePlantioFinal;
		private DateTime? mDataMedia;
	}
}
