/*
 * Maps one row linking a shipment to a production pallet for LINQ to SQL. Each setter stores a new
 * value and calls NotifyPropertyChanged, and it skips both when the value is unchanged.
 */
using System;
using System.Data.Linq.Mapping;
using Domain.entity;

namespace DataAccess.Entity
{
	/// <summary>
	/// Maps one row of ItemDeExpedicaoPacking, a pallet that went in a shipment.
	/// </summary>
	[Table(Name = "ItemDeExpedicaoPacking")]
	public class ItemDeExpedicaoPackingEntity : BasicEntity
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
				// Equals on two byte arrays compares references, not contents, so a fresh array
				// carrying the same bytes, as after a database refresh, still counts as a change
				// and notifies.
				if (Equals(mTimeStamp, value)) return;
				mTimeStamp = value;
				NotifyPropertyChanged(nameof(TimeStamp));
			}
		}

		[Column]
		public int IdExpedicao
		{
			get => mIdExpedicao;
			set
			{
				if (mIdExpedicao == value) return;
				mIdExpedicao = value;
				NotifyPropertyChanged(nameof(IdExpedicao));
			}
		}

		[Column]
		public int IdPalletDaProducao
		{
			get => mIdPalletDaProducao;
			set
			{
				if (mIdPalletDaProducao == value) return;
				mIdPalletDaProducao = value;
				NotifyPropertyChanged(nameof(IdPalletDaProducao));
			}
		}

		private int mId;
		private byte[] mTimeStamp;
		private int mIdExpedicao;
		private int mIdPalletDaProducao;
	}
}
