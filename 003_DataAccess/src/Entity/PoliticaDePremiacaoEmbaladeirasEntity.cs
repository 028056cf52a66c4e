/*
 * Holds one prize policy period as a LINQ to SQL row with a DataInicial and a DataFinal. Setters
 * notify through the inherited NotifyPropertyChanged only on a change, and nothing here checks
 * that DataInicial comes before DataFinal.
 */
using System;
using System.Data.Linq.Mapping;
using Domain.entity;

namespace DataAccess.Entity
{
	/// <summary>
	/// Maps one row of PoliticaDePremiacaoEmbaladeiras, a prize policy of the packers for a period.
	/// </summary>
	[Table(Name = "PoliticaDePremiacaoEmbaladeiras")]
	public class PoliticaDePremiacaoEmbaladeirasEntity : BasicEntity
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
		public DateTime DataInicial
		{
			get => mDataInicial;
			set
			{
				// The static object.Equals boxes both DateTime values and compares ticks as ==
				// does, ignoring DateTimeKind.
				if (Equals(mDataInicial, value)) return;
				mDataInicial = value;
				NotifyPropertyChanged(nameof(DataInicial));
			}
		}

		[Column]
		public DateTime DataFinal
		{
			get => mDataFinal;
			set
			{
				if (Equals(mDataFinal, value)) return;
				mDataFinal = value;
				NotifyPropertyChanged(nameof(DataFinal));
			}
		}

		private int mId;
		private byte[] mTimeStamp;
		private DateTime mDataInicial;
		private DateTime mDataFinal;
	}
}
