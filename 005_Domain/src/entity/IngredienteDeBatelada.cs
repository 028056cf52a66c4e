using System.Data.Linq.Mapping;

namespace Domain.entity
{
	/// <summary>
	/// Legacy mapping of IngredienteDeBatelada: an ingredient of a feed batch, with the quantity of
	/// the stock item used. State, IsSummary, NomeDoProduto and EstoqueAtual are not columns: the
	/// client marks rows to delete and summary rows, and IngredienteDeBateladaDAO fills the name
	/// and the current stock.
	/// </summary>
	[Table(Name = "IngredienteDeBatelada")]
	public class IngredienteDeBatelada : BasicEntity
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
		public int IdBatelada
		{
			get => mIdBatelada;
			set
			{
				if (mIdBatelada == value) return;
				mIdBatelada = value;
				NotifyPropertyChanged(nameof(IdBatelada));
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

		public Infra.Type.State State { get; set; }

		public bool IsSummary { get; set; }

		public string NomeDoProduto { get; set; }

		public decimal EstoqueAtual { get; set; }

		#region IMembers

		int mId;
		byte[] mTimeStamp;
		int mIdBatelada;
		int mIdProduto;
		decimal mQuantidade;

		#endregion
	}
}
