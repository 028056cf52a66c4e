/*
 * Maps one packaging line of a technical sheet for LINQ to SQL, tying IdFichaTecnica to
 * IdItemDeEstoque with a quantity. Setters notify only when the value actually changes.
 */
using System;
using System.Data.Linq.Mapping;
using Domain.entity;

namespace DataAccess.Entity
{
	/// <summary>
	/// Maps one row of ItemDeFichaTecnicaPacking, a packaging item of a technical sheet and the
	/// quantity one box takes.
	/// </summary>
	[Table(Name = "ItemDeFichaTecnicaPacking")]
	public class ItemDeFichaTecnicaPackingEntity : BasicEntity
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

		/// <summary>
		/// As the version column, TimeStamp is what LINQ to SQL compares on update and delete to
		/// detect a concurrent edit, and it is synced back after insert and update.
		/// </summary>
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
		public int IdFichaTecnica
		{
			get => mIdFichaTecnica;
			set
			{
				if (mIdFichaTecnica == value) return;
				mIdFichaTecnica = value;
				NotifyPropertyChanged(nameof(IdFichaTecnica));
			}
		}

		[Column]
		public int IdItemDeEstoque
		{
			get => mIdItemDeEstoque;
			set
			{
				if (mIdItemDeEstoque == value) return;
				mIdItemDeEstoque = value;
				NotifyPropertyChanged(nameof(IdItemDeEstoque));
			}
		}

		[Column]
		public decimal Quantidade
		{
			get => mQuantidade;
			set
			{
				// Equals boxes both decimals but still compares by value, so 2 and 2.00 are equal
				// and no notification is raised.
				if (Equals(mQuantidade, value)) return;
				mQuantidade = value;
				NotifyPropertyChanged(nameof(Quantidade));
			}
		}

		private int mId;
		private byte[] mTimeStamp;
		private int mIdFichaTecnica;
		private int mIdItemDeEstoque;
		private decimal mQuantidade;
	}
}
