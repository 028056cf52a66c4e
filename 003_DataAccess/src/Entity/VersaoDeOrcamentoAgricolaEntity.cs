/*
 * LINQ to SQL maps the table's columns onto these properties. Each setter stores into its backing
 * field and raises a change notification only when the new value differs, so assigning an equal
 * value is silent.
 */
using System;
using System.Data.Linq.Mapping;
using Domain.entity;

namespace DataAccess.Entity
{
	/// <summary>
	/// Maps one row of VersaoDeOrcamentoAgricola: A version of the agricultural budget: one agricultural year and season.
	/// </summary>
	[Table(Name = "VersaoDeOrcamentoAgricola")]
	public class VersaoDeOrcamentoAgricolaEntity : BasicEntity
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

		/// <summary>
		/// IsVersion makes LINQ to SQL use this column for concurrency checks when the row is
		/// updated or deleted.
		/// </summary>
		[Column(IsVersion = true)]
		public override byte[] TimeStamp
		{
			get => mTimeStamp;
			set
			{
				// object.Equals on two arrays compares references, so a new array with identical
				// bytes still counts as a change and notifies.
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
				// Ordinal comparison is case-sensitive: changing "verao" to "VERAO" notifies.
				if (String.Equals(mSafra, value, StringComparison.Ordinal)) return;
				mSafra = value;
				NotifyPropertyChanged(nameof(Safra));
			}
		}

		private int mId;
		private byte[] mTimeStamp;
		private int mIdAnoAgricola;
		private string mSafra;
	}
}
