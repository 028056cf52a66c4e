/*
 * Maps a Cfop row. Only Id and TimeStamp notify on change; Codigo and Nome are plain
 * auto-properties that never call NotifyPropertyChanged.
 */
using System.Data.Linq.Mapping;
using Domain.entity;

namespace DataAccess.Entity
{
	/// <summary>
	/// Maps one row of Cfop: a fiscal operation code and its description.
	/// </summary>
	[Table(Name = "Cfop")]
	public class CfopEntity : BasicEntity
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
		/// Codigo is a string, so leading zeros and separators are kept exactly as stored.
		/// </summary>
		[Column]
		public string Codigo { get; set; }

		[Column]
		public string Nome { get; set; }
	}
}
