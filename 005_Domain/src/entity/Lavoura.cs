using System;
using System.Data.Linq.Mapping;

namespace Domain.entity
{
	/// <summary>
	/// Legacy mapping of the Lavoura table (planted fields), with the columns the older readers
	/// read: the plot, the crop and variety, the year, the area and the situation.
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

		private int mId;
		private byte[] mTimeStamp;
		private int mIdAnoAgricola;
		private string mSafra;
		private int mIdFazenda;
		private int mIdTalhao;
		private int mIdCultura;
		private int? mIdVariedade;
		private int mIdCentroDeCusto;
		private int mIdEmpresa;
		private decimal mArea;
		private bool mSituacao;
	}
}
