/*
 * LINQ to SQL mapping of one CTe instalment, linking the bill (IdCTe) to its receivable
 * (IdContaAReceber) by plain integer keys, with the instalment number, due date and amount.
 * Setters store into private fields and raise PropertyChanged only on an actual change. Id is
 * filled by the database on insert, and TimeStamp is the concurrency version.
 */
using System;
using System.Data.Linq.Mapping;
using Domain.entity;

namespace DataAccess.Entity
{
	/// <summary>
	/// Maps one row of DuplicataDeCTe, an instalment of a transport bill and its receivable.
	/// </summary>
	[Table(Name = "DuplicataDeCTe")]
	public class DuplicataDeCTeEntity : BasicEntity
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
		public int IdCTe
		{
			get => mIdCTe;
			set
			{
				if (mIdCTe == value) return;
				mIdCTe = value;
				NotifyPropertyChanged(nameof(IdCTe));
			}
		}

		[Column]
		public int NumeroDaParcela
		{
			get => mNumeroDaParcela;
			set
			{
				if (mNumeroDaParcela == value) return;
				mNumeroDaParcela = value;
				NotifyPropertyChanged(nameof(NumeroDaParcela));
			}
		}

		/// <summary>
		/// DateTime equality compares ticks only, so changing just the Kind while the ticks stay
		/// the same raises no notification.
		/// </summary>
		[Column]
		public DateTime DataDeVencimento
		{
			get => mDataDeVencimento;
			set
			{
				if (mDataDeVencimento == value) return;
				mDataDeVencimento = value;
				NotifyPropertyChanged(nameof(DataDeVencimento));
			}
		}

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

		/// <summary>
		/// The key is an int, not an int?, so there is no null; a new instance reads 0 until the
		/// receivable key is assigned.
		/// </summary>
		[Column]
		public int IdContaAReceber
		{
			get => mIdContaAReceber;
			set
			{
				if (mIdContaAReceber == value) return;
				mIdContaAReceber = value;
				NotifyPropertyChanged(nameof(IdContaAReceber));
			}
		}

		private int mId;
		private byte[] mTimeStamp;
		private int mIdCTe;
		private int mNumeroDaParcela;
		private DateTime mDataDeVencimento;
		private decimal mValor;
		private int mIdContaAReceber;
	}
}
