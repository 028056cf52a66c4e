/*
 * Maps a DocumentoDeCTe row for LINQ to SQL, linking a transport bill's id (IdCTe) to one NF-e
 * access key. Setters return early on an unchanged value and otherwise store it and call
 * NotifyPropertyChanged.
 */
using System;
using System.Data.Linq.Mapping;
using Domain.entity;

namespace DataAccess.Entity
{
	/// <summary>
	/// Maps one row of DocumentoDeCTe, the access key of an NF-e a transport bill carries.
	/// </summary>
	[Table(Name = "DocumentoDeCTe")]
	public class DocumentoDeCTeEntity : BasicEntity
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
		public string ChaveDeAcesso
		{
			get => mChaveDeAcesso;
			set
			{
				// The key is compared ordinally and stored as given, so a copy with spaces or
				// other formatting counts as a different key; nothing in this class normalizes it.
				if (String.Equals(mChaveDeAcesso, value, StringComparison.Ordinal)) return;
				mChaveDeAcesso = value;
				NotifyPropertyChanged(nameof(ChaveDeAcesso));
			}
		}

		private int mId;
		private byte[] mTimeStamp;
		private int mIdCTe;
		private string mChaveDeAcesso;
	}
}
