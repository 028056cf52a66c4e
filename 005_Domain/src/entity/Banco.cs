/*
 * Maps the Banco table, and each setter stores the value and raises PropertyChanged only when it
 * differs from the current one. Id comes from the database on insert, and TimeStamp is the row
 * version that LINQ to SQL checks on update and delete.
 */
using System;
using System.Data.Linq.Mapping;

namespace Domain.entity
{
	/// <summary>
	/// Legacy mapping of the Banco table: the banks, by their clearing code (Codigo).
	/// </summary>
	[Table(Name = "Banco")]
	public class Banco : BasicEntity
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
				// Equals on two arrays compares references, so a new array with the same bytes
				// still counts as a change.
				if (Equals(mTimeStamp, value)) return;
				mTimeStamp = value;
				NotifyPropertyChanged(nameof(TimeStamp));
			}
		}

		[Column]
		public string Codigo
		{
			get => mCodigo;
			set
			{
				if (String.Equals(mCodigo, value, StringComparison.Ordinal)) return;
				mCodigo = value;
				NotifyPropertyChanged(nameof(Codigo));
			}
		}

		[Column]
		public string Nome
		{
			get => mNome;
			set
			{
				if (String.Equals(mNome, value, StringComparison.Ordinal)) return;
				mNome = value;
				NotifyPropertyChanged(nameof(Nome));
			}
		}

		private int mId;
		private byte[] mTimeStamp;
		private string mCodigo;
		private string mNome;
	}
}
