/*
 * Maps a herd movement to a LINQ to SQL row whose properties notify on change. Date, company,
 * location, lot, movement type and animal count are required columns. Weight, weight gain, the GTA
 * company and the transfer and weighing links are nullable. Every setter returns early when the
 * value equals its backing field, comparing strings with object.Equals and the rest with == or
 * lifted ==.
 */
using System;
using System.Data.Linq.Mapping;
using Domain.entity;

namespace DataAccess.Entity
{
	/// <summary>
	/// Maps one row of MovimentoDeRebanho: animals entering (ENTRADA) or leaving (SAIDA) a lot of a
	/// livestock location, with their weight, the transit permit (GTA) and the document behind them.
	/// </summary>
	[Table(Name = "MovimentoDeRebanho")]
	public class MovimentoDeRebanhoEntity : BasicEntity
	{
		/// <summary>
		/// The key is generated by the database and written back by LINQ to SQL after insert.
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
				// Byte arrays compare by reference, so only a new array instance notifies.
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
				// DateTime == ignores Kind and compares ticks only.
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
		public int IdLocal
		{
			get => mIdLocal;
			set
			{
				if (mIdLocal == value) return;
				mIdLocal = value;
				NotifyPropertyChanged(nameof(IdLocal));
			}
		}

		[Column]
		public int IdLote
		{
			get => mIdLote;
			set
			{
				if (mIdLote == value) return;
				mIdLote = value;
				NotifyPropertyChanged(nameof(IdLote));
			}
		}

		[Column]
		public int IdTipoDeMovimento
		{
			get => mIdTipoDeMovimento;
			set
			{
				if (mIdTipoDeMovimento == value) return;
				mIdTipoDeMovimento = value;
				NotifyPropertyChanged(nameof(IdTipoDeMovimento));
			}
		}

		[Column]
		public string Natureza
		{
			get => mNatureza;
			set
			{
				// The setter does not check Natureza against any set of values, and the comparison
				// is case-sensitive, so "saida" and "SAIDA" differ.
				if (Equals(mNatureza, value)) return;
				mNatureza = value;
				NotifyPropertyChanged(nameof(Natureza));
			}
		}

		[Column]
		public int NumeroDeAnimais
		{
			get => mNumeroDeAnimais;
			set
			{
				// This plain int accepts any value, including 0 or negatives.
				if (mNumeroDeAnimais == value) return;
				mNumeroDeAnimais = value;
				NotifyPropertyChanged(nameof(NumeroDeAnimais));
			}
		}

		[Column]
		public decimal? Peso
		{
			get => mPeso;
			set
			{
				// Lifted == treats null against null as equal and null against 0 as a change, and
				// it treats 450.0m as equal to 450.00m.
				if (mPeso == value) return;
				mPeso = value;
				NotifyPropertyChanged(nameof(Peso));
			}
		}

		[Column]
		public decimal? GanhoDePeso
		{
			get => mGanhoDePeso;
			set
			{
				if (mGanhoDePeso == value) return;
				mGanhoDePeso = value;
				NotifyPropertyChanged(nameof(GanhoDePeso));
			}
		}

		[Column]
		public string NumeroDaGTA
		{
			get => mNumeroDaGTA;
			set
			{
				if (Equals(mNumeroDaGTA, value)) return;
				mNumeroDaGTA = value;
				NotifyPropertyChanged(nameof(NumeroDaGTA));
			}
		}

		[Column]
		public int? IdEmpresaGTA
		{
			get => mIdEmpresaGTA;
			set
			{
				// This is the nullable company of the GTA, kept separate from IdEmpresa; the two
				// are not compared anywhere in this class.
				if (mIdEmpresaGTA == value) return;
				mIdEmpresaGTA = value;
				NotifyPropertyChanged(nameof(IdEmpresaGTA));
			}
		}

		[Column]
		public string NumeroDocumento
		{
			get => mNumeroDocumento;
			set
			{
				if (Equals(mNumeroDocumento, value)) return;
				mNumeroDocumento = value;
				NotifyPropertyChanged(nameof(NumeroDocumento));
			}
		}

		[Column]
		public int? IdTransferencia
		{
			get => mIdTransferencia;
			set
			{
				// IdTransferencia and IdPesagemVacinacao are optional links, and either may stay
				// null.
				if (mIdTransferencia == value) return;
				mIdTransferencia = value;
				NotifyPropertyChanged(nameof(IdTransferencia));
			}
		}

		[Column]
		public int? IdPesagemVacinacao
		{
			get => mIdPesagemVacinacao;
			set
			{
				if (mIdPesagemVacinacao == value) return;
				mIdPesagemVacinacao = value;
				NotifyPropertyChanged(nameof(IdPesagemVacinacao));
			}
		}

		/// <summary>
		/// Direct writes to these backing fields skip both the equality check and
		/// NotifyPropertyChanged.
		/// </summary>
		private int mId;
		private byte[] mTimeStamp;
		private DateTime mData;
		private int mIdEmpresa;
		private int mIdLocal;
		private int mIdLote;
		private int mIdTipoDeMovimento;
		private string mNatureza;
		private int mNumeroDeAnimais;
		private decimal? mPeso;
		private decimal? mGanhoDePeso;
		private string mNumeroDaGTA;
		private int? mIdEmpresaGTA;
		private string mNumeroDocumento;
		private int? mIdTransferencia;
		private int? mIdPesagemVacinacao;
	}
}
