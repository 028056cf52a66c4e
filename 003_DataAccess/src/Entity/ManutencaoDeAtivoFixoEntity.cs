/*
 * Maps a hand-entered fixed-asset maintenance to a LINQ to SQL row whose properties notify on
 * change. The required links, the asset item and the agricultural year, are plain ints. The farm,
 * stock item, quantity, unit, net value, supplier and meter reading are nullable. Each setter
 * compares with its backing field and returns early on equality: strings ordinally, nullables with
 * Nullable.Equals, and the rest with ==.
 */
using System;
using System.Data.Linq.Mapping;
using Domain.entity;

namespace DataAccess.Entity
{
	/// <summary>
	/// Maps one row of ManutencaoDeAtivoFixo: a maintenance of a fixed-asset item entered by hand.
	/// </summary>
	[Table(Name = "ManutencaoDeAtivoFixo")]
	public class ManutencaoDeAtivoFixoEntity : BasicEntity
	{
		/// <summary>
		/// The key is generated by the database, and LINQ to SQL fills it in after the insert is
		/// submitted.
		/// </summary>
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
				// Arrays compare by reference here, so only a different array instance counts as a
				// change, whatever its bytes.
				if (Equals(mTimeStamp, value)) return;
				mTimeStamp = value;
				NotifyPropertyChanged(nameof(TimeStamp));
			}
		}

		[Column]
		public int IdItemDeImobilizado
		{
			get => mIdItemDeImobilizado;
			set
			{
				// This is non-nullable, so an unset asset item reads 0.
				if (mIdItemDeImobilizado == value) return;
				mIdItemDeImobilizado = value;
				NotifyPropertyChanged(nameof(IdItemDeImobilizado));
			}
		}

		[Column]
		public DateTime Data
		{
			get => mData;
			set
			{
				// DateTime == compares ticks only, so two values for the same instant but with a
				// different Kind are treated as equal.
				if (mData == value) return;
				mData = value;
				NotifyPropertyChanged(nameof(Data));
			}
		}

		[Column]
		public int IdAnoAgricola
		{
			get => mIdAnoAgricola;
			set
			{
				if (mIdAnoAgricola == value) return;
				mIdAnoAgricola = value;
				NotifyPropertyChanged(nameof(IdAnoAgricola));
			}
		}

		[Column]
		public int? IdFazenda
		{
			get => mIdFazenda;
			set
			{
				// Nullable.Equals treats both-null as equal and null against a value as unequal;
				// two values compare with int equality.
				if (Nullable.Equals(mIdFazenda, value)) return;
				mIdFazenda = value;
				NotifyPropertyChanged(nameof(IdFazenda));
			}
		}

		[Column]
		public string TipoDeManutencao
		{
			get => mTipoDeManutencao;
			set
			{
				if (String.Equals(mTipoDeManutencao, value, StringComparison.Ordinal)) return;
				mTipoDeManutencao = value;
				NotifyPropertyChanged(nameof(TipoDeManutencao));
			}
		}

		[Column]
		public string Especificacoes
		{
			get => mEspecificacoes;
			set
			{
				if (String.Equals(mEspecificacoes, value, StringComparison.Ordinal)) return;
				mEspecificacoes = value;
				NotifyPropertyChanged(nameof(Especificacoes));
			}
		}

		[Column]
		public string Especialidade
		{
			get => mEspecialidade;
			set
			{
				if (String.Equals(mEspecialidade, value, StringComparison.Ordinal)) return;
				mEspecialidade = value;
				NotifyPropertyChanged(nameof(Especialidade));
			}
		}

		[Column]
		public decimal? LeituraHorimetro
		{
			get => mLeituraHorimetro;
			set
			{
				// The reading is optional, and 1250.0m replacing 1250.00m is equal under decimal
				// comparison, so nothing is raised.
				if (Nullable.Equals(mLeituraHorimetro, value)) return;
				mLeituraHorimetro = value;
				NotifyPropertyChanged(nameof(LeituraHorimetro));
			}
		}

		[Column]
		public int? IdItemDeEstoque
		{
			get => mIdItemDeEstoque;
			set
			{
				if (Nullable.Equals(mIdItemDeEstoque, value)) return;
				mIdItemDeEstoque = value;
				NotifyPropertyChanged(nameof(IdItemDeEstoque));
			}
		}

		[Column]
		public decimal? Quantidade
		{
			get => mQuantidade;
			set
			{
				// Quantity and unit are separate nullable columns, and nothing in this class ties
				// them together, so one can be set without the other.
				if (Nullable.Equals(mQuantidade, value)) return;
				mQuantidade = value;
				NotifyPropertyChanged(nameof(Quantidade));
			}
		}

		[Column]
		public int? IdUnidadeDeMedida
		{
			get => mIdUnidadeDeMedida;
			set
			{
				if (Nullable.Equals(mIdUnidadeDeMedida, value)) return;
				mIdUnidadeDeMedida = value;
				NotifyPropertyChanged(nameof(IdUnidadeDeMedida));
			}
		}

		[Column]
		public decimal? ValorLiquido
		{
			get => mValorLiquido;
			set
			{
				// Nullable.Equals on decimal? treats setting 0 over null as a change, but null
				// over null is not one.
				if (Nullable.Equals(mValorLiquido, value)) return;
				mValorLiquido = value;
				NotifyPropertyChanged(nameof(ValorLiquido));
			}
		}

		[Column]
		public int? IdFornecedor
		{
			get => mIdFornecedor;
			set
			{
				if (Nullable.Equals(mIdFornecedor, value)) return;
				mIdFornecedor = value;
				NotifyPropertyChanged(nameof(IdFornecedor));
			}
		}

		[Column]
		public string Documento
		{
			get => mDocumento;
			set
			{
				// The comparison is ordinal, so a change in letter case alone still notifies.
				if (String.Equals(mDocumento, value, StringComparison.Ordinal)) return;
				mDocumento = value;
				NotifyPropertyChanged(nameof(Documento));
			}
		}

		[Column]
		public string NumeroDoDocumento
		{
			get => mNumeroDoDocumento;
			set
			{
				if (String.Equals(mNumeroDoDocumento, value, StringComparison.Ordinal)) return;
				mNumeroDoDocumento = value;
				NotifyPropertyChanged(nameof(NumeroDoDocumento));
			}
		}

		[Column]
		public string NumeroOS
		{
			get => mNumeroOS;
			set
			{
				// NumeroOS is compared ordinally like the other text columns, so null to the empty
				// string counts as a change.
				if (String.Equals(mNumeroOS, value, StringComparison.Ordinal)) return;
				mNumeroOS = value;
				NotifyPropertyChanged(nameof(NumeroOS));
			}
		}

		/// <summary>
		/// Assigning these backing fields directly bypasses both the equality check and the
		/// notification.
		/// </summary>
		private int mId;
		private byte[] mTimeStamp;
		private int mIdItemDeImobilizado;
		private DateTime mData;
		private int mIdAnoAgricola;
		private int? mIdFazenda;
		private string mTipoDeManutencao;
		private string mEspecificacoes;
		private string mEspecialidade;
		private decimal? mLeituraHorimetro;
		private int? mIdItemDeEstoque;
		private decimal? mQuantidade;
		private int? mIdUnidadeDeMedida;
		private decimal? mValorLiquido;
		private int? mIdFornecedor;
		private string mDocumento;
		private string mNumeroDoDocumento;
		private string mNumeroOS;
	}
}
