/*
 * LINQ to SQL mapping of one raw-material intake, tying a production order to the field it came
 * from. It records the intake date and optional container count, average weight per container and
 * net weight. Every setter compares with the stored field and raises PropertyChanged only on a
 * real change. The three measurement columns are nullable, so each may be left empty
 * independently.
 */
using System;
using System.Data.Linq.Mapping;
using Domain.entity;

namespace DataAccess.Entity
{
	/// <summary>
	/// Maps one row of EntradaDeMateriaPrimaPacking, a raw material intake of a production order from
	/// one field: the containers received and the net weight.
	/// </summary>
	[Table(Name = "EntradaDeMateriaPrimaPacking")]
	public class EntradaDeMateriaPrimaPackingEntity : BasicEntity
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
		public int IdOrdemDeProducao
		{
			get => mIdOrdemDeProducao;
			set
			{
				if (mIdOrdemDeProducao == value) return;
				mIdOrdemDeProducao = value;
				NotifyPropertyChanged(nameof(IdOrdemDeProducao));
			}
		}

		[Column]
		public int IdLavoura
		{
			get => mIdLavoura;
			set
			{
				if (mIdLavoura == value) return;
				mIdLavoura = value;
				NotifyPropertyChanged(nameof(IdLavoura));
			}
		}

		[Column]
		public DateTime DataDaEntrada
		{
			get => mDataDaEntrada;
			set
			{
				// Equals boxes both DateTime values and compares their ticks, which gives the same
				// result as == here.
				if (Equals(mDataDaEntrada, value)) return;
				mDataDaEntrada = value;
				NotifyPropertyChanged(nameof(DataDaEntrada));
			}
		}

		[Column]
		public int? NumeroDeContentores
		{
			get => mNumeroDeContentores;
			set
			{
				if (Equals(mNumeroDeContentores, value)) return;
				mNumeroDeContentores = value;
				NotifyPropertyChanged(nameof(NumeroDeContentores));
			}
		}

		/// <summary>
		/// Nothing in this class derives PesoLiquido from NumeroDeContentores and this average;
		/// each of the three is stored exactly as assigned.
		/// </summary>
		[Column]
		public decimal? PesoMedioPorContentor
		{
			get => mPesoMedioPorContentor;
			set
			{
				if (Equals(mPesoMedioPorContentor, value)) return;
				mPesoMedioPorContentor = value;
				NotifyPropertyChanged(nameof(PesoMedioPorContentor));
			}
		}

		/// <summary>
		/// The net weight is a whole number, unlike the decimal average. Equals on the boxed int?
		/// values treats null against null as no change.
		/// </summary>
		[Column]
		public int? PesoLiquido
		{
			get => mPesoLiquido;
			set
			{
				if (Equals(mPesoLiquido, value)) return;
				mPesoLiquido = value;
				NotifyPropertyChanged(nameof(PesoLiquido));
			}
		}

		private int mId;
		private byte[] mTimeStamp;
		private int mIdOrdemDeProducao;
		private int mIdLavoura;
		private DateTime mDataDaEntrada;
		private int? mNumeroDeContentores;
		private decimal? mPesoMedioPorContentor;
		private int? mPesoLiquido;
	}
}
