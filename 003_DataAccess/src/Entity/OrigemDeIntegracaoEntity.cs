/*
 * Maps one OrigemDeIntegracao row to LINQ to SQL with a database-generated Id, a row-version
 * TimeStamp and a Nome. Each setter calls NotifyPropertyChanged only when the value changes.
 */
using System;
using System.Data.Linq.Mapping;
using Domain.entity;

namespace DataAccess.Entity
{
	/// <summary>
	/// Maps one row of OrigemDeIntegracao: a data origin offered to the integrators.
	/// </summary>
	[Table(Name = "OrigemDeIntegracao")]
	public class OrigemDeIntegracaoEntity : BasicEntity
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
		public string Nome
		{
			get => mNome;
			set
			{
				// The comparison is ordinal, so names that differ only in case are a change, and
				// null against null is not.
				if (String.Equals(mNome, value, StringComparison.Ordinal)) return;
				mNome = value;
				NotifyPropertyChanged(nameof(Nome));
			}
		}

		private int mId;
		private byte[] mTimeStamp;
		private string mNome;
	}
}
