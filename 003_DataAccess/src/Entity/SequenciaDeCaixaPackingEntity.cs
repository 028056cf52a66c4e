using System;
using System.Data.Linq.Mapping;
using Domain.entity;

namespace DataAccess.Entity
{
	/// <summary>
	/// Maps the one row of SequenciaDeCaixaPacking: the last box id handed out to the scanning clients (box ids are reserved before the boxes are saved).
	/// </summary>
	[Table(Name = "SequenciaDeCaixaPacking")]
	public class SequenciaDeCaixaPackingEntity : BasicEntity
	{
		[Column(IsPrimaryKey = true, IsDbGenerated = false)]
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
		public int UltimoId
		{
			get => mUltimoId;
			set
			{
				if (mUltimoId == value) return;
				mUltimoId = value;
				NotifyPropertyChanged(nameof(UltimoId));
			}
		}

		private int mId;
		private byte[] mTimeStamp;
		private int mUltimoId;
	}
}
