/*
 * Maps one PartidaContabil row for LINQ to SQL, with the same guarded setters as the other
 * entities: each compares the new value with its field and returns on a match, or else stores it
 * and raises NotifyPropertyChanged. The required links IdLancamento and IdContaContabil are plain
 * ints. The optional dimensions, the date and the amounts are nullable, so in these comparisons
 * null is a value distinct from zero.
 */
using System;
using System.Data.Linq.Mapping;

namespace Domain.entity
{
	/// <summary>
	/// Legacy mapping of PartidaContabil: one line of a management accounting entry, a debit or a
	/// credit on an account; DataReferencia repeats the entry's date so lines can be filtered by
	/// date without the header.
	/// </summary>
	[Table(Name = "PartidaContabil")]
	public class PartidaContabil : BasicEntity
	{
		/// <summary>
		/// The database fills this in on insert, and LINQ to SQL writes it back through this
		/// setter.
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

		/// <summary>
		/// Equals compares references here, so a fresh array with identical bytes counts as a
		/// change.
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
		public int IdLancamento
		{
			get => mIdLancamento;
			set
			{
				if (mIdLancamento == value) return;
				mIdLancamento = value;
				NotifyPropertyChanged(nameof(IdLancamento));
			}
		}

		/// <summary>
		/// DateTime equality compares ticks only, so a value that differs just in Kind returns
		/// early. Going from null to a date, or back to null, notifies.
		/// </summary>
		[Column]
		public DateTime? DataReferencia
		{
			get => mDataReferencia;
			set
			{
				if (mDataReferencia == value) return;
				mDataReferencia = value;
				NotifyPropertyChanged(nameof(DataReferencia));
			}
		}

		[Column]
		public int IdContaContabil
		{
			get => mIdContaContabil;
			set
			{
				if (mIdContaContabil == value) return;
				mIdContaContabil = value;
				NotifyPropertyChanged(nameof(IdContaContabil));
			}
		}

		/// <summary>
		/// Lifted == treats null to 0 as a change and notifies; null to null is no change.
		/// </summary>
		[Column]
		public int? IdCentroDeCusto
		{
			get => mIdCentroDeCusto;
			set
			{
				if (mIdCentroDeCusto == value) return;
				mIdCentroDeCusto = value;
				NotifyPropertyChanged(nameof(IdCentroDeCusto));
			}
		}

		[Column]
		public int? IdUnidadeDeNegocio
		{
			get => mIdUnidadeDeNegocio;
			set
			{
				if (mIdUnidadeDeNegocio == value) return;
				mIdUnidadeDeNegocio = value;
				NotifyPropertyChanged(nameof(IdUnidadeDeNegocio));
			}
		}

		[Column]
		public int? IdClienteFornecedor
		{
			get => mIdClienteFornecedor;
			set
			{
				if (mIdClienteFornecedor == value) return;
				mIdClienteFornecedor = value;
				NotifyPropertyChanged(nameof(IdClienteFornecedor));
			}
		}

		[Column]
		public int? IdImovelRural
		{
			get => mIdImovelRural;
			set
			{
				if (mIdImovelRural == value) return;
				mIdImovelRural = value;
				NotifyPropertyChanged(nameof(IdImovelRural));
			}
		}

		/// <summary>
		/// The ordinal comparison is case-sensitive, so "a" to "A" notifies, and null and the empty
		/// string count as different.
		/// </summary>
		[Column]
		public string TipoDeVinculo
		{
			get => mTipoDeVinculo;
			set
			{
				if (String.Equals(mTipoDeVinculo, value, StringComparison.Ordinal)) return;
				mTipoDeVinculo = value;
				NotifyPropertyChanged(nameof(TipoDeVinculo));
			}
		}

		[Column]
		public int? IdVinculo
		{
			get => mIdVinculo;
			set
			{
				if (mIdVinculo == value) return;
				mIdVinculo = value;
				NotifyPropertyChanged(nameof(IdVinculo));
			}
		}

		[Column]
		public string Historico
		{
			get => mHistorico;
			set
			{
				if (String.Equals(mHistorico, value, StringComparison.Ordinal)) return;
				mHistorico = value;
				NotifyPropertyChanged(nameof(Historico));
			}
		}

		[Column]
		public decimal? Quantidade
		{
			get => mQuantidade;
			set
			{
				if (mQuantidade == value) return;
				mQuantidade = value;
				NotifyPropertyChanged(nameof(Quantidade));
			}
		}

		/// <summary>
		/// ValorDebito and ValorCredito are independent here; the class sets no rule that only one
		/// of them holds a value.
		/// </summary>
		[Column]
		public decimal? ValorDebito
		{
			get => mValorDebito;
			set
			{
				if (mValorDebito == value) return;
				mValorDebito = value;
				NotifyPropertyChanged(nameof(ValorDebito));
			}
		}

		[Column]
		public decimal? ValorCredito
		{
			get => mValorCredito;
			set
			{
				if (mValorCredito == value) return;
				mValorCredito = value;
				NotifyPropertyChanged(nameof(ValorCredito));
			}
		}

		#region IMembers

		/// <summary>
		/// These backing fields are read and written only through the mapped properties above.
		/// </summary>
		int mId;
		byte[] mTimeStamp;
		int mIdLancamento;
		DateTime? mDataReferencia;
		int mIdContaContabil;
		int? mIdCentroDeCusto;
		int? mIdUnidadeDeNegocio;
		int? mIdClienteFornecedor;
		int? mIdImovelRural;
		string mTipoDeVinculo;
		int? mIdVinculo;
		string mHistorico;
		decimal? mQuantidade;
		decimal? mValorDebito;
		decimal? mValorCredito;

		#endregion
	}
}
