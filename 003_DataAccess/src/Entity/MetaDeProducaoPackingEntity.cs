/*
 * Maps the MetaDeProducaoPacking table for LINQ to SQL as a generated key, a row version, two
 * DateTime bounds and a decimal ProducaoKg, each setter notifying only when the value changes.
 */
using System;
using System.Data.Linq.Mapping;
using Domain.entity;
using Domain.helper;

namespace DataAccess.Entity
{
	[Table(Name = "MetaDeProducaoPacking")]
	public class MetaDeProducaoPackingEntity : BasicEntity
	{
		[Column(IsPrimaryKey = true, IsDbGenerated = true)]
		public override int Id
		{
			get => mId;
			set
			{
				if (mId == value) return;
				mId = value;
				NotifyPropertyChanged(BindingHelper.Id);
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
				NotifyPropertyChanged(BindingHelper.TimeStamp);
			}
		}
	
		/// <summary>
		/// Nothing here requires DataInicial to precede DataFinal; either may be set first and both
		/// are stored as given.
		/// </summary>
		[Column]
		public DateTime DataInicial
		{
			get => mDataInicial;
			set
			{
				if (Equals(mDataInicial, value)) return;
				mDataInicial = value;
				NotifyPropertyChanged(BindingHelper.DataInicial);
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
				NotifyPropertyChanged(BindingHelper.DataFinal);
			}
		}
	
		[Column]
		public decimal ProducaoKg
		{
			get => mProducaoKg;
			set
			{
				// Equals boxes both decimals and compares them numerically, so after 1.0 is
				// stored, assigning 1.00 counts as equal and does not notify.
				if (Equals(mProducaoKg, value)) return;
				mProducaoKg = value;
				NotifyPropertyChanged(BindingHelper.ProducaoKg);
			}
		}
	
		#region IMembers
	
		int mId;
		byte[] mTimeStamp;
		DateTime mDataInicial;
		DateTime mDataFinal;
		decimal mProducaoKg;
	
		#endregion
	}
}
