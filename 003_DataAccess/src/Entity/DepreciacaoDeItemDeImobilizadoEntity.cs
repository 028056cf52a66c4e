/*
 * Maps a DepreciacaoDeItemDeImobilizado row for LINQ to SQL, tying an item id and a crop year to a
 * reference date and a depreciated amount. Every setter compares the new value first and calls
 * NotifyPropertyChanged only when it differs.
 */
using System;
using System.Data.Linq.Mapping;
using Domain.entity;

namespace DataAccess.Entity
{
	/// <summary>
	/// Maps one row of DepreciacaoDeItemDeImobilizado: an accounted depreciation of an item (its entry is
	/// the LancamentoContabil of Origem 'Depreciacao').
	/// </summary>
	[Table(Name = "DepreciacaoDeItemDeImobilizado")]
	public class DepreciacaoDeItemDeImobilizadoEntity : BasicEntity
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
		public int IdItemDeImobilizado
		{
			get => mIdItemDeImobilizado;
			set
			{
				if (mIdItemDeImobilizado == value) return;
				mIdItemDeImobilizado = value;
				NotifyPropertyChanged(nameof(IdItemDeImobilizado));
			}
		}

		/// <summary>
		/// IdAnoAgricola is a required int here, unlike the nullable crop-year ids of the contract
		/// entities.
		/// </summary>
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
		public DateTime DataDeReferencia
		{
			get => mDataDeReferencia;
			set
			{
				// DateTime == compares ticks, so the same day at a different time counts as a
				// change and notifies.
				if (mDataDeReferencia == value) return;
				mDataDeReferencia = value;
				NotifyPropertyChanged(nameof(DataDeReferencia));
			}
		}

		/// <summary>
		/// Valor is stored as given, with no sign or rounding rule applied in this class.
		/// </summary>
		[Column]
		public decimal Valor
		{
			get => mValor;
			set
			{
				if (mValor == value) return;
				mValor = value;
				NotifyPropertyChanged(nameof(Valor));
			}
		}

		private int mId;
		private byte[] mTimeStamp;
		private int mIdItemDeImobilizado;
		private int mIdAnoAgricola;
		private DateTime mDataDeReferencia;
		private decimal mValor;
	}
}
