/*
 * Maps a ContaCorrente row through LINQ to SQL attributes. Only Id and TimeStamp call
 * NotifyPropertyChanged, and only when their value changes. IdEmpresa, Descricao and Situacao are
 * plain auto-properties that raise nothing.
 */
using System;
using System.Data.Linq.Mapping;
using Domain.entity;

namespace DataAccess.Entity
{
	/// <summary>
	/// Maps one row of ContaCorrente: a bank account of a company.
	/// </summary>
	[Table(Name = "ContaCorrente")]
	public class ContaCorrenteEntity : BasicEntity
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
				// Equals on two byte arrays compares references, so a new array with the same
				// bytes still counts as a change.
				if (Equals(mTimeStamp, value)) return;
				mTimeStamp = value;
				NotifyPropertyChanged(nameof(TimeStamp));
			}
		}

		[Column]
		public int IdEmpresa { get; set; }

		[Column]
		public string Descricao { get; set; }

		[Column]
		public string Situacao { get; set; }
	}
}
