/*
 * Maps one billing-queue row: a charge raised by a record of another area, named by the Origem
 * text and the IdOrigem key, against a client of a company. The row also holds a date, an optional
 * business unit, an agricultural year and crop text, a description, a value, debit and credit
 * accounts, a status text, and the invoice or receipt item that billed it. Every setter compares
 * the incoming value with its field and raises NotifyPropertyChanged only on a change.
 */
using System;
using System.Data.Linq.Mapping;
using Domain.entity;

namespace DataAccess.Entity
{
	/// <summary>
	/// Maps one row of Faturavel: an item of the billing queue (what a document of another area,
	/// named by Origem and IdOrigem, charges a customer), with the accounts it is posted to and the
	/// invoice or receipt item that billed it.
	/// </summary>
	[Table(Name = "Faturavel")]
	public class FaturavelEntity : BasicEntity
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
		public DateTime Data
		{
			get => mData;
			set
			{
				if (mData == value) return;
				mData = value;
				NotifyPropertyChanged(nameof(Data));
			}
		}

		[Column]
		public int IdEmpresa
		{
			get => mIdEmpresa;
			set
			{
				if (mIdEmpresa == value) return;
				mIdEmpresa = value;
				NotifyPropertyChanged(nameof(IdEmpresa));
			}
		}

		[Column]
		public int IdCliente
		{
			get => mIdCliente;
			set
			{
				if (mIdCliente == value) return;
				mIdCliente = value;
				NotifyPropertyChanged(nameof(IdCliente));
			}
		}

		/// <summary>
		/// Nullable.Equals treats two nulls as equal and null versus 0 as different, so clearing a
		/// unit that held 0 still notifies.
		/// </summary>
		[Column]
		public int? IdUnidadeDeNegocio
		{
			get => mIdUnidadeDeNegocio;
			set
			{
				if (Nullable.Equals(mIdUnidadeDeNegocio, value)) return;
				mIdUnidadeDeNegocio = value;
				NotifyPropertyChanged(nameof(IdUnidadeDeNegocio));
			}
		}

		[Column]
		public int? IdAnoAgricola
		{
			get => mIdAnoAgricola;
			set
			{
				if (Nullable.Equals(mIdAnoAgricola, value)) return;
				mIdAnoAgricola = value;
				NotifyPropertyChanged(nameof(IdAnoAgricola));
			}
		}

		[Column]
		public string Safra
		{
			get => mSafra;
			set
			{
				if (String.Equals(mSafra, value, StringComparison.Ordinal)) return;
				mSafra = value;
				NotifyPropertyChanged(nameof(Safra));
			}
		}

		/// <summary>
		/// Origem and IdOrigem are set independently, each raising its own event, so a listener may
		/// see one updated before the other.
		/// </summary>
		[Column]
		public string Origem
		{
			get => mOrigem;
			set
			{
				if (String.Equals(mOrigem, value, StringComparison.Ordinal)) return;
				mOrigem = value;
				NotifyPropertyChanged(nameof(Origem));
			}
		}

		[Column]
		public int IdOrigem
		{
			get => mIdOrigem;
			set
			{
				if (mIdOrigem == value) return;
				mIdOrigem = value;
				NotifyPropertyChanged(nameof(IdOrigem));
			}
		}

		[Column]
		public string Descricao
		{
			get => mDescricao;
			set
			{
				if (String.Equals(mDescricao, value, StringComparison.Ordinal)) return;
				mDescricao = value;
				NotifyPropertyChanged(nameof(Descricao));
			}
		}

		/// <summary>
		/// Any decimal is accepted, including zero and negatives; 120.5 and 120.50 compare equal,
		/// so that assignment raises nothing.
		/// </summary>
		[Column]
		public decimal Valor
		{
			get => mValor;
			set
			{
				if (mValor == value) return;
				mValor = value;
				NotifyPropertyChanged(nameof(Valor));
			}
		}

		/// <summary>
		/// The two account keys are plain ints with no checks here; an unset key reads 0.
		/// </summary>
		[Column]
		public int IdContaDebito
		{
			get => mIdContaDebito;
			set
			{
				if (mIdContaDebito == value) return;
				mIdContaDebito = value;
				NotifyPropertyChanged(nameof(IdContaDebito));
			}
		}

		[Column]
		public int IdContaCredito
		{
			get => mIdContaCredito;
			set
			{
				if (mIdContaCredito == value) return;
				mIdContaCredito = value;
				NotifyPropertyChanged(nameof(IdContaCredito));
			}
		}

		/// <summary>
		/// Compared ordinally, so status texts that differ only in case count as distinct values
		/// and notify.
		/// </summary>
		[Column]
		public string Situacao
		{
			get => mSituacao;
			set
			{
				if (String.Equals(mSituacao, value, StringComparison.Ordinal)) return;
				mSituacao = value;
				NotifyPropertyChanged(nameof(Situacao));
			}
		}

		/// <summary>
		/// Both item links are nullable and independent: this class lets either, both or neither be
		/// set.
		/// </summary>
		[Column]
		public int? IdItemDeNotaFiscal
		{
			get => mIdItemDeNotaFiscal;
			set
			{
				if (Nullable.Equals(mIdItemDeNotaFiscal, value)) return;
				mIdItemDeNotaFiscal = value;
				NotifyPropertyChanged(nameof(IdItemDeNotaFiscal));
			}
		}

		[Column]
		public int? IdItemDeRecibo
		{
			get => mIdItemDeRecibo;
			set
			{
				if (Nullable.Equals(mIdItemDeRecibo, value)) return;
				mIdItemDeRecibo = value;
				NotifyPropertyChanged(nameof(IdItemDeRecibo));
			}
		}

		/// <summary>
		/// Fields start at 0, null or DateTime.MinValue, and the first assignment is compared
		/// against these defaults; setting Valor to 0 on a fresh instance therefore raises no
		/// event.
		/// </summary>
		private int mId;
		private byte[] mTimeStamp;
		private DateTime mData;
		private int mIdEmpresa;
		private int mIdCliente;
		private int? mIdUnidadeDeNegocio;
		private int? mIdAnoAgricola;
		private string mSafra;
		private string mOrigem;
		private int mIdOrigem;
		private string mDescricao;
		private decimal mValor;
		private int mIdContaDebito;
		private int mIdContaCredito;
		private string mSituacao;
		private int? mIdItemDeNotaFiscal;
		private int? mIdItemDeRecibo;
	}
}
