/*
 * Holds one unit price of a stock item for an agricultural year (IdAnoAgricola) and a Safra string
 * as a LINQ to SQL row. Id comes from the database on insert, TimeStamp is the version column for
 * concurrency checks, and each setter calls NotifyPropertyChanged only when the value differs from
 * its backing field.
 */
using System;
using System.Data.Linq.Mapping;
using Domain.entity;

namespace DataAccess.Entity
{
	/// <summary>
	/// Maps one row of PrecoDeInsumo: Unit price of an input (stock item) in an agricultural year and season.
	/// </summary>
	[Table(Name = "PrecoDeInsumo")]
	public class PrecoDeInsumoEntity : BasicEntity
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
		public int IdItemDeEstoque
		{
			get => mIdItemDeEstoque;
			set
			{
				if (mIdItemDeEstoque == value) return;
				mIdItemDeEstoque = value;
				NotifyPropertyChanged(nameof(IdItemDeEstoque));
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
				// The check is ordinal and case-sensitive, so a Safra that differs only in letter
				// case counts as a change.
				if (String.Equals(mSafra, value, StringComparison.Ordinal)) return;
				mSafra = value;
				NotifyPropertyChanged(nameof(Safra));
			}
		}

		[Column]
		public decimal PrecoUnitario
		{
			get => mPrecoUnitario;
			set
			{
				// Decimal equality ignores scale, so assigning 2.5 over a stored 2.50 is skipped.
				if (mPrecoUnitario == value) return;
				mPrecoUnitario = value;
				NotifyPropertyChanged(nameof(PrecoUnitario));
			}
		}

		private int mId;
		private byte[] mTimeStamp;
		private int mIdItemDeEstoque;
		private int mIdAnoAgricola;
		private string mSafra;
		private decimal mPrecoUnitario;
	}
}
