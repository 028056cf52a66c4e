/*
 * Maps a CondutorDeMDFe row that links one manifest to one driver by their Ids, with
 * change-notifying setters.
 */
using System;
using System.Data.Linq.Mapping;
using Domain.entity;

namespace DataAccess.Entity
{
	/// <summary>
	/// Maps one row of CondutorDeMDFe, a driver of a manifest.
	/// </summary>
	[Table(Name = "CondutorDeMDFe")]
	public class CondutorDeMDFeEntity : BasicEntity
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

		/// <summary>
		/// Both Ids are non-nullable ints, and no association or uniqueness rule is mapped here.
		/// The same driver can therefore be linked to a manifest more than once unless the database
		/// forbids it.
		/// </summary>
		[Column]
		public int IdMDFe
		{
			get => mIdMDFe;
			set
			{
				if (mIdMDFe == value) return;
				mIdMDFe = value;
				NotifyPropertyChanged(nameof(IdMDFe));
			}
		}

		[Column]
		public int IdCondutor
		{
			get => mIdCondutor;
			set
			{
				if (mIdCondutor == value) return;
				mIdCondutor = value;
				NotifyPropertyChanged(nameof(IdCondutor));
			}
		}

		private int mId;
		private byte[] mTimeStamp;
		private int mIdMDFe;
		private int mIdCondutor;
	}
}
