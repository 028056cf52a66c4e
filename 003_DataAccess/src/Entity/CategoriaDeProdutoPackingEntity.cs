using System;
using System.Data.Linq.Mapping;
using Domain.entity;

namespace DataAccess.Entity
{
	/// <summary>
	/// Maps one row of CategoriaDeProdutoPacking: the category (SEM CATEGORIA, PREMIUM, CAT 1, CAT 2, CAT 3) of a packed product (stock item) and the one or two grape varieties it is packed from (two make a mixed box).
	/// </summary>
	[Table(Name = "CategoriaDeProdutoPacking")]
	public class CategoriaDeProdutoPackingEntity : BasicEntity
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
		public string Categoria
		{
			get => mCategoria;
			set
			{
				if (Equals(mCategoria, value)) return;
				mCategoria = value;
				NotifyPropertyChanged(nameof(Categoria));
			}
		}

		[Column]
		public int? IdVariedade1
		{
			get => mIdVariedade1;
			set
			{
				if (Equals(mIdVariedade1, value)) return;
				mIdVariedade1 = value;
				NotifyPropertyChanged(nameof(IdVariedade1));
			}
		}

		[Column]
		public int? IdVariedade2
		{
			get => mIdVariedade2;
			set
			{
				if (Equals(mIdVariedade2, value)) return;
				mIdVariedade2 = value;
				NotifyPropertyChanged(nameof(IdVariedade2));
			}
		}

		private int mId;
		private byte[] mTimeStamp;
		private int mIdItemDeEstoque;
		private string mCategoria;
		private int? mIdVariedade1;
		private int? mIdVariedade2;
	}
}
