/*
 * Maps a CTe row for LINQ to SQL, with one property per column, each backed by a private field
 * declared at the end. Every setter compares the incoming value with the stored one and returns
 * early when they are equal, so NotifyPropertyChanged from BasicEntity is called only on a real
 * change. No Column names a Storage field, so LINQ to SQL also writes loaded values through these
 * same setters. Id is generated by the database, and TimeStamp serves as the row version for
 * optimistic concurrency.
 */
using System;
using System.Data.Linq.Mapping;
using Domain.entity;

namespace DataAccess.Entity
{
	/// <summary>
	/// Maps one row of CTe, a transport bill (CT-e) of a state registration: the client transmits it, the server records it with its SEFAZ status and posts its receivables and entry.
	/// </summary>
	[Table(Name = "CTe")]
	public class CTeEntity : BasicEntity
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

		/// <summary>
		/// With IsVersion, LINQ to SQL puts this value in the WHERE clause of updates and deletes
		/// and refreshes it after submit. If the row was changed in the meantime, the submit fails
		/// with a change conflict.
		/// </summary>
		[Column(IsVersion = true)]
		public override byte[] TimeStamp
		{
			get => mTimeStamp;
			set
			{
				// object.Equals compares arrays by reference, so a new array holding identical
				// bytes still counts as a change and notifies.
				if (Equals(mTimeStamp, value)) return;
				mTimeStamp = value;
				NotifyPropertyChanged(nameof(TimeStamp));
			}
		}

		[Column]
		public int IdInscricaoEstadual
		{
			get => mIdInscricaoEstadual;
			set
			{
				if (mIdInscricaoEstadual == value) return;
				mIdInscricaoEstadual = value;
				NotifyPropertyChanged(nameof(IdInscricaoEstadual));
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
		public string Ambiente
		{
			get => mAmbiente;
			set
			{
				// Ordinal comparison is by code point. "h" to "h" returns early, "h" to "H"
				// notifies, null to null returns early, and null to an empty string notifies.
				if (String.Equals(mAmbiente, value, StringComparison.Ordinal)) return;
				mAmbiente = value;
				NotifyPropertyChanged(nameof(Ambiente));
			}
		}

		/// <summary>
		/// Number and series are strings, so leading zeros are kept exactly as entered.
		/// </summary>
		[Column]
		public string NumeroDoCTe
		{
			get => mNumeroDoCTe;
			set
			{
				if (String.Equals(mNumeroDoCTe, value, StringComparison.Ordinal)) return;
				mNumeroDoCTe = value;
				NotifyPropertyChanged(nameof(NumeroDoCTe));
			}
		}

		[Column]
		public string Serie
		{
			get => mSerie;
			set
			{
				if (String.Equals(mSerie, value, StringComparison.Ordinal)) return;
				mSerie = value;
				NotifyPropertyChanged(nameof(Serie));
			}
		}

		[Column]
		public DateTime DataDeEmissao
		{
			get => mDataDeEmissao;
			set
			{
				// DateTime equality compares ticks only, so the same instant with a different Kind
				// returns early without notifying.
				if (mDataDeEmissao == value) return;
				mDataDeEmissao = value;
				NotifyPropertyChanged(nameof(DataDeEmissao));
			}
		}

		[Column]
		public int Cfop
		{
			get => mCfop;
			set
			{
				if (mCfop == value) return;
				mCfop = value;
				NotifyPropertyChanged(nameof(Cfop));
			}
		}

		[Column]
		public string NaturezaDaOperacao
		{
			get => mNaturezaDaOperacao;
			set
			{
				if (String.Equals(mNaturezaDaOperacao, value, StringComparison.Ordinal)) return;
				mNaturezaDaOperacao = value;
				NotifyPropertyChanged(nameof(NaturezaDaOperacao));
			}
		}

		[Column]
		public string UFInicio
		{
			get => mUFInicio;
			set
			{
				if (String.Equals(mUFInicio, value, StringComparison.Ordinal)) return;
				mUFInicio = value;
				NotifyPropertyChanged(nameof(UFInicio));
			}
		}

		[Column]
		public string UFFim
		{
			get => mUFFim;
			set
			{
				if (String.Equals(mUFFim, value, StringComparison.Ordinal)) return;
				mUFFim = value;
				NotifyPropertyChanged(nameof(UFFim));
			}
		}

		[Column]
		public int IdRemetente
		{
			get => mIdRemetente;
			set
			{
				if (mIdRemetente == value) return;
				mIdRemetente = value;
				NotifyPropertyChanged(nameof(IdRemetente));
			}
		}

		[Column]
		public int IdDestinatario
		{
			get => mIdDestinatario;
			set
			{
				if (mIdDestinatario == value) return;
				mIdDestinatario = value;
				NotifyPropertyChanged(nameof(IdDestinatario));
			}
		}

		/// <summary>
		/// Stored as a bare int, with no mapped association or enum type in this class.
		/// </summary>
		[Column]
		public int Tomador
		{
			get => mTomador;
			set
			{
				if (mTomador == value) return;
				mTomador = value;
				NotifyPropertyChanged(nameof(Tomador));
			}
		}

		[Column]
		public string ProdutoPredominante
		{
			get => mProdutoPredominante;
			set
			{
				if (String.Equals(mProdutoPredominante, value, StringComparison.Ordinal)) return;
				mProdutoPredominante = value;
				NotifyPropertyChanged(nameof(ProdutoPredominante));
			}
		}

		[Column]
		public decimal ValorDaCarga
		{
			get => mValorDaCarga;
			set
			{
				// Decimal equality ignores scale: setting 1500.00m over 1500.0m returns early, so
				// the stored scale stays as it was loaded.
				if (mValorDaCarga == value) return;
				mValorDaCarga = value;
				NotifyPropertyChanged(nameof(ValorDaCarga));
			}
		}

		[Column]
		public decimal PesoBruto
		{
			get => mPesoBruto;
			set
			{
				if (mPesoBruto == value) return;
				mPesoBruto = value;
				NotifyPropertyChanged(nameof(PesoBruto));
			}
		}

		[Column]
		public decimal ValorDaPrestacao
		{
			get => mValorDaPrestacao;
			set
			{
				if (mValorDaPrestacao == value) return;
				mValorDaPrestacao = value;
				NotifyPropertyChanged(nameof(ValorDaPrestacao));
			}
		}

		[Column]
		public string NumeroDaFatura
		{
			get => mNumeroDaFatura;
			set
			{
				if (String.Equals(mNumeroDaFatura, value, StringComparison.Ordinal)) return;
				mNumeroDaFatura = value;
				NotifyPropertyChanged(nameof(NumeroDaFatura));
			}
		}

		[Column]
		public decimal ValorOriginalDaFatura
		{
			get => mValorOriginalDaFatura;
			set
			{
				if (mValorOriginalDaFatura == value) return;
				mValorOriginalDaFatura = value;
				NotifyPropertyChanged(nameof(ValorOriginalDaFatura));
			}
		}

		[Column]
		public decimal ValorDescontoDaFatura
		{
			get => mValorDescontoDaFatura;
			set
			{
				if (mValorDescontoDaFatura == value) return;
				mValorDescontoDaFatura = value;
				NotifyPropertyChanged(nameof(ValorDescontoDaFatura));
			}
		}

		/// <summary>
		/// Nothing in this class derives ValorLiquidoDaFatura from the original amount and the
		/// discount; each of the three amounts is set on its own.
		/// </summary>
		[Column]
		public decimal ValorLiquidoDaFatura
		{
			get => mValorLiquidoDaFatura;
			set
			{
				if (mValorLiquidoDaFatura == value) return;
				mValorLiquidoDaFatura = value;
				NotifyPropertyChanged(nameof(ValorLiquidoDaFatura));
			}
		}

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

		[Column]
		public string ChaveDeAcesso
		{
			get => mChaveDeAcesso;
			set
			{
				if (String.Equals(mChaveDeAcesso, value, StringComparison.Ordinal)) return;
				mChaveDeAcesso = value;
				NotifyPropertyChanged(nameof(ChaveDeAcesso));
			}
		}

		[Column]
		public string NumeroProtocolo
		{
			get => mNumeroProtocolo;
			set
			{
				if (String.Equals(mNumeroProtocolo, value, StringComparison.Ordinal)) return;
				mNumeroProtocolo = value;
				NotifyPropertyChanged(nameof(NumeroProtocolo));
			}
		}

		[Column]
		public string ArquivoXml
		{
			get => mArquivoXml;
			set
			{
				if (String.Equals(mArquivoXml, value, StringComparison.Ordinal)) return;
				mArquivoXml = value;
				NotifyPropertyChanged(nameof(ArquivoXml));
			}
		}

		/// <summary>
		/// This is a nullable link to a manifest. Equals on two int? values treats null and null as
		/// equal, and treats 0 versus null as a change.
		/// </summary>
		[Column]
		public int? IdMDFe
		{
			get => mIdMDFe;
			set
			{
				if (Equals(mIdMDFe, value)) return;
				mIdMDFe = value;
				NotifyPropertyChanged(nameof(IdMDFe));
			}
		}

		/// <summary>
		/// Backing fields start at CLR defaults (0, null, DateTime.MinValue), so a fresh entity has
		/// Id 0 until the database assigns one.
		/// </summary>
		private int mId;
		private byte[] mTimeStamp;
		private int mIdInscricaoEstadual;
		private int mIdAnoAgricola;
		private string mAmbiente;
		private string mNumeroDoCTe;
		private string mSerie;
		private DateTime mDataDeEmissao;
		private int mCfop;
		private string mNaturezaDaOperacao;
		private string mUFInicio;
		private string mUFFim;
		private int mIdRemetente;
		private int mIdDestinatario;
		private int mTomador;
		private string mProdutoPredominante;
		private decimal mValorDaCarga;
		private decimal mPesoBruto;
		private decimal mValorDaPrestacao;
		private string mNumeroDaFatura;
		private decimal mValorOriginalDaFatura;
		private decimal mValorDescontoDaFatura;
		private decimal mValorLiquidoDaFatura;
		private string mSituacao;
		private string mChaveDeAcesso;
		private string mNumeroProtocolo;
		private string mArquivoXml;
		private int? mIdMDFe;
	}
}
