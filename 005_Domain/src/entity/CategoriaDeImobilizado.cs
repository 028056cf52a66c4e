using System;
using System.Data.Linq.Mapping;

namespace Domain.entity
{
	/// <summary>
	/// Legacy mapping of the CategoriaDeImobilizado table: the categories of the fixed-asset items and their
	/// technical parameter (ConsomeCombustivel: the category's machines and equipment consume fuel).
	/// </summary>
	[Table(Name = "CategoriaDeImobilizado")]
	public class CategoriaDeImobilizado : BasicEntity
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
				if (String.Equals(mNome, value, StringComparison.Ordinal)) return;
				mNome = value;
				NotifyPropertyChanged(nameof(Nome));
			}
		}

		[Column]
		public bool ConsomeCombustivel
		{
			get => mConsomeCombustivel;
			set
			{
				if (mConsomeCombustivel == value) return;
				mConsomeCombustivel = value;
				NotifyPropertyChanged(nameof(ConsomeCombustivel));
			}
		}

		private int mId;
		private byte[] mTimeStamp;
		private string mNome;
		private bool mConsomeCombustivel;
	}
}
