/*
 * Maps one read run to a LINQ to SQL row with a generated key and a version column; only Id and
 * TimeStamp notify on change.
 */
using System;
using System.Data.Linq.Mapping;
using Domain.entity;

namespace DataAccess.Entity
{
	/// <summary>
	/// Maps one row of LeituraFrotas: a read run of the DORNEVO purchases.
	/// </summary>
	[Table(Name = "LeituraFrotas")]
	public class LeituraFrotasEntity : BasicEntity
	{
		private int mId;
		private byte[] mTimeStamp;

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

		/// <summary>
		/// These are auto-properties, so setting the date or either count raises no property-change
		/// notification.
		/// </summary>
		[Column]
		public DateTime DataEHora { get; set; }

		[Column]
		public int QuantidadeDeCompras { get; set; }

		[Column]
		public int QuantidadeDeFalhas { get; set; }
	}
}
