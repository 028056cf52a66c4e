/*
 * Maps one ValorDeTag row for LINQ to SQL: a text value that belongs to a tag by IdTag, with an
 * identity key and a version column. Setters notify only when the value changes.
 */
using System;
using System.Data.Linq.Mapping;
using Domain.entity;

namespace DataAccess.Entity
{
	/// <summary>
	/// Maps one row of ValorDeTag, a value a tag may take.
	/// </summary>
	[Table(Name = "ValorDeTag")]
	public class ValorDeTagEntity : BasicEntity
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
		/// Bare id of the owning tag; no association is mapped, so the Tag row must be loaded
		/// separately.
		/// </summary>
		[Column]
		public int IdTag
		{
			get => mIdTag;
			set
			{
				if (mIdTag == value) return;
				mIdTag = value;
				NotifyPropertyChanged(nameof(IdTag));
			}
		}

		[Column]
		public string Valor
		{
			get => mValor;
			set
			{
				// Ordinal check, so edits that change only letter case notify.
				if (String.Equals(mValor, value, StringComparison.Ordinal)) return;
				mValor = value;
				NotifyPropertyChanged(nameof(Valor));
			}
		}

		private int mId;
		private byte[] mTimeStamp;
		private int mIdTag;
		private string mValor;
	}
}
