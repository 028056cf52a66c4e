/*
 * Maps the technical sheet of a packed product: a description, the product it refers to by
 * IdProduto, and its net weight. Setters raise NotifyPropertyChanged only when the value changes.
 */
using System;
using System.Data.Linq.Mapping;
using Domain.entity;

namespace DataAccess.Entity
{
	/// <summary>
	/// Maps one row of FichaTecnicaPacking, the technical sheet of a packed product.
	/// </summary>
	[Table(Name = "FichaTecnicaPacking")]
	public class FichaTecnicaPackingEntity : BasicEntity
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
		public string Descricao
		{
			get => mDescricao;
			set
			{
				// Ordinal, case-sensitive comparison; null and the empty string are treated as
				// different values, so going from one to the other notifies.
				if (String.Equals(mDescricao, value, StringComparison.Ordinal)) return;
				mDescricao = value;
				NotifyPropertyChanged(nameof(Descricao));
			}
		}

		[Column]
		public int IdProduto
		{
			get => mIdProduto;
			set
			{
				if (mIdProduto == value) return;
				mIdProduto = value;
				NotifyPropertyChanged(nameof(IdProduto));
			}
		}

		/// <summary>
		/// Equals boxes both decimals and uses Decimal.Equals, so 2.5 and 2.50 are equal and raise
		/// no event, while 2.5 to 2.49 does.
		/// </summary>
		[Column]
		public decimal PesoLiquido
		{
			get => mPesoLiquido;
			set
			{
				if (Equals(mPesoLiquido, value)) return;
				mPesoLiquido = value;
				NotifyPropertyChanged(nameof(PesoLiquido));
			}
		}

		private int mId;
		private byte[] mTimeStamp;
		private string mDescricao;
		private int mIdProduto;
		private decimal mPesoLiquido;
	}
}
