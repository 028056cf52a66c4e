/*
 * Maps a currency to a LINQ to SQL row in which Id is generated by the database and TimeStamp is
 * the version column. The name and symbol setters call NotifyPropertyChanged only when the value
 * differs under ordinal comparison.
 */
using System;
using System.Data.Linq.Mapping;
using Domain.entity;

namespace DataAccess.Entity
{
	/// <summary>
	/// Maps one row of Moeda (currencies). Id 1 is the real; the others are foreign currencies.
	/// </summary>
	[Table(Name = "Moeda")]
	public class MoedaEntity : BasicEntity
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
				// Arrays compare by reference, so any different array instance counts as a change.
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
				if (String.Equals(mNome, value, StringComparison.Ordinal)) return;
				mNome = value;
				NotifyPropertyChanged(nameof(Nome));
			}
		}

		[Column]
		public string Simbolo
		{
			get => mSimbolo;
			set
			{
				// The comparison is ordinal, so "US$" and "us$" are different symbols and the
				// change notifies.
				if (String.Equals(mSimbolo, value, StringComparison.Ordinal)) return;
				mSimbolo = value;
				NotifyPropertyChanged(nameof(Simbolo));
			}
		}

		private int mId;
		private byte[] mTimeStamp;
		private string mNome;
		private string mSimbolo;
	}
}
