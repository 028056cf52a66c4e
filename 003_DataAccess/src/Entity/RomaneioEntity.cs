/*
 * Maps one Romaneio row for LINQ to SQL. Each mapped property is backed by an m-prefixed field
 * declared at the end of the class. Each setter stores the value and calls NotifyPropertyChanged
 * only when it differs from the stored one. Links to other rows are bare int ids, nullable where
 * the link may be absent, and no association is mapped, so related rows must be loaded separately
 * by id.
 */
using System;
using System.Data.Linq.Mapping;
using Domain.entity;

namespace DataAccess.Entity
{
	/// <summary>
	/// Maps one row of Romaneio: a grain delivery slip, with its origin and destination documents,
	/// the net weight (kg) and moisture observed at destination and the net freight.
	/// </summary>
	[Table(Name = "Romaneio")]
	public class RomaneioEntity : BasicEntity
	{
		/// <summary>
		/// Identity key: LINQ to SQL omits it from inserts and fills it in after the submit, so
		/// code that needs the new id must read it after submitting.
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
		/// Row version for optimistic concurrency: if the stored version no longer matches, the
		/// update is rejected as a change conflict. The guard compares array references, so a new
		/// array with the same bytes still notifies.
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
		public string Identificador
		{
			get => mIdentificador;
			set
			{
				// For strings, == is an ordinal, case-sensitive comparison, so setting "abc" over
				// "ABC" notifies.
				if (mIdentificador == value) return;
				mIdentificador = value;
				NotifyPropertyChanged(nameof(Identificador));
			}
		}

		[Column]
		public DateTime Data
		{
			get => mData;
			set
			{
				// DateTime == compares ticks only, so a value that differs from the stored one
				// only in Kind is treated as equal, and the old Kind is kept.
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
		public string Safra
		{
			get => mSafra;
			set
			{
				if (mSafra == value) return;
				mSafra = value;
				NotifyPropertyChanged(nameof(Safra));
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
		public string TipoDeOrigem
		{
			get => mTipoDeOrigem;
			set
			{
				if (mTipoDeOrigem == value) return;
				mTipoDeOrigem = value;
				NotifyPropertyChanged(nameof(TipoDeOrigem));
			}
		}

		[Column]
		public string InscricaoEstadual
		{
			get => mInscricaoEstadual;
			set
			{
				if (mInscricaoEstadual == value) return;
				mInscricaoEstadual = value;
				NotifyPropertyChanged(nameof(InscricaoEstadual));
			}
		}

		[Column]
		public int? NumeroRomaneioOrigem
		{
			get => mNumeroRomaneioOrigem;
			set
			{
				// Nullable == treats two nulls as equal and null as different from 0, so clearing
				// a stored 0 to null notifies.
				if (mNumeroRomaneioOrigem == value) return;
				mNumeroRomaneioOrigem = value;
				NotifyPropertyChanged(nameof(NumeroRomaneioOrigem));
			}
		}

		[Column]
		public string NumeroNotaFiscalOrigem
		{
			get => mNumeroNotaFiscalOrigem;
			set
			{
				if (mNumeroNotaFiscalOrigem == value) return;
				mNumeroNotaFiscalOrigem = value;
				NotifyPropertyChanged(nameof(NumeroNotaFiscalOrigem));
			}
		}

		[Column]
		public int? IdCliente
		{
			get => mIdCliente;
			set
			{
				if (mIdCliente == value) return;
				mIdCliente = value;
				NotifyPropertyChanged(nameof(IdCliente));
			}
		}

		[Column]
		public int? IdLocalDestino
		{
			get => mIdLocalDestino;
			set
			{
				if (mIdLocalDestino == value) return;
				mIdLocalDestino = value;
				NotifyPropertyChanged(nameof(IdLocalDestino));
			}
		}

		[Column]
		public int? NumeroRomaneioDestino
		{
			get => mNumeroRomaneioDestino;
			set
			{
				if (mNumeroRomaneioDestino == value) return;
				mNumeroRomaneioDestino = value;
				NotifyPropertyChanged(nameof(NumeroRomaneioDestino));
			}
		}

		[Column]
		public string NumeroNotaFiscalDestino
		{
			get => mNumeroNotaFiscalDestino;
			set
			{
				if (mNumeroNotaFiscalDestino == value) return;
				mNumeroNotaFiscalDestino = value;
				NotifyPropertyChanged(nameof(NumeroNotaFiscalDestino));
			}
		}

		/// <summary>
		/// This is a non-nullable int, so it holds whole kilograms only, and a row with NULL in
		/// this column cannot be loaded into the entity.
		/// </summary>
		[Column]
		public int PesoLiquidoDestino
		{
			get => mPesoLiquidoDestino;
			set
			{
				if (mPesoLiquidoDestino == value) return;
				mPesoLiquidoDestino = value;
				NotifyPropertyChanged(nameof(PesoLiquidoDestino));
			}
		}

		[Column]
		public decimal PercentagemDeUmidade
		{
			get => mPercentagemDeUmidade;
			set
			{
				// Decimal == ignores trailing zeros: 14.5 and 14.50 are equal, so the second
				// assignment is skipped and the stored scale stays as it was.
				if (mPercentagemDeUmidade == value) return;
				mPercentagemDeUmidade = value;
				NotifyPropertyChanged(nameof(PercentagemDeUmidade));
			}
		}

		[Column]
		public decimal ValorLiquidoFrete
		{
			get => mValorLiquidoFrete;
			set
			{
				if (mValorLiquidoFrete == value) return;
				mValorLiquidoFrete = value;
				NotifyPropertyChanged(nameof(ValorLiquidoFrete));
			}
		}

		/// <summary>
		/// Null when no payment authorization is linked; like the other links here, it is a bare id
		/// with no mapped association.
		/// </summary>
		[Column]
		public int? IdAutorizacaoDePagamentoDoFrete
		{
			get => mIdAutorizacaoDePagamentoDoFrete;
			set
			{
				if (mIdAutorizacaoDePagamentoDoFrete == value) return;
				mIdAutorizacaoDePagamentoDoFrete = value;
				NotifyPropertyChanged(nameof(IdAutorizacaoDePagamentoDoFrete));
			}
		}

		[Column]
		public int? IdLavoura
		{
			get => mIdLavoura;
			set
			{
				if (mIdLavoura == value) return;
				mIdLavoura = value;
				NotifyPropertyChanged(nameof(IdLavoura));
			}
		}

		[Column]
		public int? IdTransportador
		{
			get => mIdTransportador;
			set
			{
				if (mIdTransportador == value) return;
				mIdTransportador = value;
				NotifyPropertyChanged(nameof(IdTransportador));
			}
		}

		/// <summary>
		/// The Column attributes name no Storage, so LINQ to SQL reads and writes these values
		/// through the properties, and loading a row runs each setter.
		/// </summary>
		private int mId;
		private byte[] mTimeStamp;
		private string mIdentificador;
		private DateTime mData;
		private int mIdAnoAgricola;
		private string mSafra;
		private int mIdItemDeEstoque;
		private string mTipoDeOrigem;
		private string mInscricaoEstadual;
		private int? mNumeroRomaneioOrigem;
		private string mNumeroNotaFiscalOrigem;
		private int? mIdCliente;
		private int? mIdLocalDestino;
		private int? mNumeroRomaneioDestino;
		private string mNumeroNotaFiscalDestino;
		private int mPesoLiquidoDestino;
		private decimal mPercentagemDeUmidade;
		private decimal mValorLiquidoFrete;
		private int? mIdAutorizacaoDePagamentoDoFrete;
		private int? mIdLavoura;
		private int? mIdTransportador;
	}
}
