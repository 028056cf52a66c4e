/*
 * Maps tag-to-screen rows for LINQ to SQL. Every mapped property writes its backing field and
 * notifies through BasicEntity only when the new value differs, and the two strings are compared
 * ordinally.
 */
using System;
using System.Data.Linq.Mapping;
using Domain.entity;

namespace DataAccess.Entity
{
	/// <summary>
	/// Maps one row of AssociacaoDeTag: a tag shown on a screen, with its label there and whether it
	/// must be filled.
	/// </summary>
	[Table(Name = "AssociacaoDeTag")]
	public class AssociacaoDeTagEntity : BasicEntity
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
		public string Tela
		{
			get => mTela;
			set
			{
				// Ordinal comparison is case-sensitive, so changing a screen name only in case,
				// say from "Tela" to "tela", counts as a change and notifies.
				if (String.Equals(mTela, value, StringComparison.Ordinal)) return;
				mTela = value;
				NotifyPropertyChanged(nameof(Tela));
			}
		}

		[Column]
		public string Rotulo
		{
			get => mRotulo;
			set
			{
				if (String.Equals(mRotulo, value, StringComparison.Ordinal)) return;
				mRotulo = value;
				NotifyPropertyChanged(nameof(Rotulo));
			}
		}

		[Column]
		public bool Obrigatorio
		{
			get => mObrigatorio;
			set
			{
				// Setting the flag to its current value returns early and raises nothing, while
				// flipping it twice raises two notifications.
				if (mObrigatorio == value) return;
				mObrigatorio = value;
				NotifyPropertyChanged(nameof(Obrigatorio));
			}
		}

		private int mId;
		private byte[] mTimeStamp;
		private int mIdTag;
		private string mTela;
		private string mRotulo;
		private bool mObrigatorio;
	}
}
