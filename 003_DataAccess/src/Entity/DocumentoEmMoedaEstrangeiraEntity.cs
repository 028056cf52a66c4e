/*
 * LINQ to SQL mapping of the foreign-currency side of a document. The document is located by the
 * pair TipoDeDocumento plus IdDocumento rather than by a single foreign key, and the currency by
 * IdMoeda. Each column property keeps its value in a private field and raises PropertyChanged
 * through BasicEntity only when the assigned value differs, so listeners hear only real changes.
 */
using System;
using System.Data.Linq.Mapping;
using Domain.entity;

namespace DataAccess.Entity
{
	/// <summary>
	/// Maps one row of DocumentoEmMoedaEstrangeira: the foreign-currency value of a document (an order,
	/// a payable, a receivable...) named by its type and Id, the exchange rate applied and the value in
	/// reais. While the exchange is open (CambioFechado false) the rate follows the currency's rates.
	/// </summary>
	[Table(Name = "DocumentoEmMoedaEstrangeira")]
	public class DocumentoEmMoedaEstrangeiraEntity : BasicEntity
	{
		/// <summary>
		/// The database assigns Id on insert and LINQ to SQL writes it back through this setter, so
		/// a new instance reads 0 until it is submitted.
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
		/// This is the version column, which LINQ to SQL checks on update and delete. The byte[]
		/// comparison is by reference, so a fresh array with the same bytes still raises
		/// PropertyChanged.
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
		public string TipoDeDocumento
		{
			get => mTipoDeDocumento;
			set
			{
				// The comparison is ordinal, so a type name that differs only in letter case
				// counts as a change.
				if (String.Equals(mTipoDeDocumento, value, StringComparison.Ordinal)) return;
				mTipoDeDocumento = value;
				NotifyPropertyChanged(nameof(TipoDeDocumento));
			}
		}

		[Column]
		public int IdDocumento
		{
			get => mIdDocumento;
			set
			{
				if (mIdDocumento == value) return;
				mIdDocumento = value;
				NotifyPropertyChanged(nameof(IdDocumento));
			}
		}

		[Column]
		public int IdMoeda
		{
			get => mIdMoeda;
			set
			{
				if (mIdMoeda == value) return;
				mIdMoeda = value;
				NotifyPropertyChanged(nameof(IdMoeda));
			}
		}

		[Column]
		public decimal ValorEmMoedaEstrangeira
		{
			get => mValorEmMoedaEstrangeira;
			set
			{
				if (mValorEmMoedaEstrangeira == value) return;
				mValorEmMoedaEstrangeira = value;
				NotifyPropertyChanged(nameof(ValorEmMoedaEstrangeira));
			}
		}

		[Column]
		public decimal TaxaDeCambio
		{
			get => mTaxaDeCambio;
			set
			{
				if (mTaxaDeCambio == value) return;
				mTaxaDeCambio = value;
				NotifyPropertyChanged(nameof(TaxaDeCambio));
			}
		}

		/// <summary>
		/// The value is stored as assigned. Nothing here recomputes it when ValorEmMoedaEstrangeira
		/// or TaxaDeCambio changes, so keeping the three values consistent is up to the code that
		/// sets them.
		/// </summary>
		[Column]
		public decimal ValorEmMoedaCorrente
		{
			get => mValorEmMoedaCorrente;
			set
			{
				if (mValorEmMoedaCorrente == value) return;
				mValorEmMoedaCorrente = value;
				NotifyPropertyChanged(nameof(ValorEmMoedaCorrente));
			}
		}

		[Column]
		public bool CambioFechado
		{
			get => mCambioFechado;
			set
			{
				if (mCambioFechado == value) return;
				mCambioFechado = value;
				NotifyPropertyChanged(nameof(CambioFechado));
			}
		}

		private int mId;
		private byte[] mTimeStamp;
		private string mTipoDeDocumento;
		private int mIdDocumento;
		private int mIdMoeda;
		private decimal mValorEmMoedaEstrangeira;
		private decimal mTaxaDeCambio;
		private decimal mValorEmMoedaCorrente;
		private bool mCambioFechado;
	}
}
