/*
 * Maps a transport manifest to a LINQ to SQL row whose properties notify on change. Every setter
 * returns early when the new value equals the backing field. Strings compare ordinally, so case
 * and null-versus-empty differences count as changes, while decimals and DateTime use ==. The key
 * is generated by the database, and TimeStamp is the version column that LINQ to SQL checks on
 * update and delete; the backing fields follow the properties.
 */
using System;
using System.Data.Linq.Mapping;
using Domain.entity;

namespace DataAccess.Entity
{
	/// <summary>
	/// Maps one row of MDFe, a transport manifest of a state registration, which the client transmits and the server records with its SEFAZ status.
	/// </summary>
	[Table(Name = "MDFe")]
	public class MDFeEntity : BasicEntity
	{
		/// <summary>
		/// Id keeps whatever was assigned until LINQ to SQL writes back the generated key after
		/// insert.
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
				// Arrays are compared by reference, so a new array with the same bytes still
				// raises a notification.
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
				// This is a non-nullable int, so an unset value is 0, not null, and LINQ to SQL
				// will write 0 to the column.
				if (mIdInscricaoEstadual == value) return;
				mIdInscricaoEstadual = value;
				NotifyPropertyChanged(nameof(IdInscricaoEstadual));
			}
		}

		[Column]
		public string NumeroDoManifesto
		{
			get => mNumeroDoManifesto;
			set
			{
				// The manifest number is kept as text and compared ordinally, so "0012" and "12"
				// are different values.
				if (String.Equals(mNumeroDoManifesto, value, StringComparison.Ordinal)) return;
				mNumeroDoManifesto = value;
				NotifyPropertyChanged(nameof(NumeroDoManifesto));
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
				// DateTime == compares ticks and ignores Kind.
				if (mDataDeEmissao == value) return;
				mDataDeEmissao = value;
				NotifyPropertyChanged(nameof(DataDeEmissao));
			}
		}

		[Column]
		public string Ambiente
		{
			get => mAmbiente;
			set
			{
				if (String.Equals(mAmbiente, value, StringComparison.Ordinal)) return;
				mAmbiente = value;
				NotifyPropertyChanged(nameof(Ambiente));
			}
		}

		[Column]
		public string UFInicio
		{
			get => mUFInicio;
			set
			{
				// UF codes compare ordinally, so "sp" and "SP" differ.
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
		public string PlacaDoVeiculo
		{
			get => mPlacaDoVeiculo;
			set
			{
				if (String.Equals(mPlacaDoVeiculo, value, StringComparison.Ordinal)) return;
				mPlacaDoVeiculo = value;
				NotifyPropertyChanged(nameof(PlacaDoVeiculo));
			}
		}

		[Column]
		public decimal PesoBrutoDaCarga
		{
			get => mPesoBrutoDaCarga;
			set
			{
				// Decimal == ignores trailing zeros, so 100.0m and 100.00m are equal and raise no
				// notification.
				if (mPesoBrutoDaCarga == value) return;
				mPesoBrutoDaCarga = value;
				NotifyPropertyChanged(nameof(PesoBrutoDaCarga));
			}
		}

		[Column]
		public decimal ValorDaCarga
		{
			get => mValorDaCarga;
			set
			{
				if (mValorDaCarga == value) return;
				mValorDaCarga = value;
				NotifyPropertyChanged(nameof(ValorDaCarga));
			}
		}

		[Column]
		public string Situacao
		{
			get => mSituacao;
			set
			{
				// Situacao is free text compared ordinally; this class restricts it to no set of
				// values.
				if (String.Equals(mSituacao, value, StringComparison.Ordinal)) return;
				mSituacao = value;
				NotifyPropertyChanged(nameof(Situacao));
			}
		}

		[Column]
		public string NumeroRecibo
		{
			get => mNumeroRecibo;
			set
			{
				if (String.Equals(mNumeroRecibo, value, StringComparison.Ordinal)) return;
				mNumeroRecibo = value;
				NotifyPropertyChanged(nameof(NumeroRecibo));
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
				// The whole XML text is compared ordinally on each set, so the cost of the check
				// can grow with the document's length.
				if (String.Equals(mArquivoXml, value, StringComparison.Ordinal)) return;
				mArquivoXml = value;
				NotifyPropertyChanged(nameof(ArquivoXml));
			}
		}

		/// <summary>
		/// Writing these backing fields directly skips NotifyPropertyChanged, so listeners learn of
		/// changes only through the property setters.
		/// </summary>
		private int mId;
		private byte[] mTimeStamp;
		private int mIdInscricaoEstadual;
		private string mNumeroDoManifesto;
		private string mSerie;
		private DateTime mDataDeEmissao;
		private string mAmbiente;
		private string mUFInicio;
		private string mUFFim;
		private string mPlacaDoVeiculo;
		private decimal mPesoBrutoDaCarga;
		private decimal mValorDaCarga;
		private string mSituacao;
		private string mNumeroRecibo;
		private string mChaveDeAcesso;
		private string mNumeroProtocolo;
		private string mArquivoXml;
	}
}
