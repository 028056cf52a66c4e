using System.Data.Linq.Mapping;

namespace Domain.entity
{
	/// <summary>
	/// Legacy mapping of ItemDeFormulaDeRacao: an ingredient of a feed formula with its quantity.
	/// IsSummary and NomeDoProduto are not columns: summary rows are only shown, never stored, and
	/// ItemDeFormulaDeRacaoDAO fills the product's name.
	/// </summary>
	[Table(Name = "ItemDeFormulaDeRacao")]
	public class ItemDeFormulaDeRacao : BasicEntity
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
		public int IdFormulaDeRacao
		{
			get => mIdFormulaDeRacao;
			set
			{
				if (mIdFormulaDeRacao == value) return;
				mIdFormulaDeRacao = value;
				NotifyPropertyChanged(nameof(IdFormulaDeRacao));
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

		[Column]
		public decimal Quantidade
		{
			get => mQuantidade;
			set
			{
				if (mQuantidade == value) return;
				mQuantidade = value;
				NotifyPropertyChanged(nameof(Quantidade));
			}
		}

		public bool IsSummary { get; set; }

		public string NomeDoProduto { get; set; }

		#region IMembers

		int mId;
		byte[] mTimeStamp;
		int mIdFormulaDeRacao;
		int mIdProduto;
		decimal mQuantidade;

		#endregion
	}
}
