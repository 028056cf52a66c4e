/*
 * Holds one truck weighing as a LINQ to SQL row. The entry time and entry weight are non-nullable,
 * while exit time, exit weight, net weight, ticket issue time and cancellation time are nullable
 * and start as null on a new instance. Every property compares the new value with its private
 * backing field and calls the inherited NotifyPropertyChanged only on a change. Id is generated by
 * the database on insert, and TimeStamp is the version column LINQ to SQL checks on update and
 * delete.
 */
using System;
using System.Data.Linq.Mapping;
using Domain.entity;

namespace DataAccess.Entity
{
	/// <summary>
	/// Maps one row of Pesagem: a weighing of a truck on a scale (IdBalanca), numbered per scale by
	/// NumeroDoTicket, with the weights at entry and exit and the net weight.
	/// </summary>
	[Table(Name = "Pesagem")]
	public class PesagemEntity : BasicEntity
	{
		/// <summary>
		/// Because of IsDbGenerated, the value is read back from the database after an insert, so a
		/// new entity keeps 0 until changes are submitted.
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
		/// Arrays are compared by reference, so a fresh array with equal bytes still triggers the
		/// notification.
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
		public int IdBalanca
		{
			get => mIdBalanca;
			set
			{
				if (mIdBalanca == value) return;
				mIdBalanca = value;
				NotifyPropertyChanged(nameof(IdBalanca));
			}
		}

		[Column]
		public int NumeroDoTicket
		{
			get => mNumeroDoTicket;
			set
			{
				if (mNumeroDoTicket == value) return;
				mNumeroDoTicket = value;
				NotifyPropertyChanged(nameof(NumeroDoTicket));
			}
		}

		[Column]
		public string TipoDeMovimentacao
		{
			get => mTipoDeMovimentacao;
			set
			{
				// Ordinal comparison is case-sensitive and treats null and an empty string as
				// different, so "abc" to "ABC", or null to an empty string, both count as a
				// change.
				if (String.Equals(mTipoDeMovimentacao, value, StringComparison.Ordinal)) return;
				mTipoDeMovimentacao = value;
				NotifyPropertyChanged(nameof(TipoDeMovimentacao));
			}
		}

		[Column]
		public string NomeDoMotorista
		{
			get => mNomeDoMotorista;
			set
			{
				if (String.Equals(mNomeDoMotorista, value, StringComparison.Ordinal)) return;
				mNomeDoMotorista = value;
				NotifyPropertyChanged(nameof(NomeDoMotorista));
			}
		}

		[Column]
		public string PrimeiraPlaca
		{
			get => mPrimeiraPlaca;
			set
			{
				if (String.Equals(mPrimeiraPlaca, value, StringComparison.Ordinal)) return;
				mPrimeiraPlaca = value;
				NotifyPropertyChanged(nameof(PrimeiraPlaca));
			}
		}

		[Column]
		public string SegundaPlaca
		{
			get => mSegundaPlaca;
			set
			{
				if (String.Equals(mSegundaPlaca, value, StringComparison.Ordinal)) return;
				mSegundaPlaca = value;
				NotifyPropertyChanged(nameof(SegundaPlaca));
			}
		}

		[Column]
		public DateTime DataEHoraDaEntrada
		{
			get => mDataEHoraDaEntrada;
			set
			{
				// DateTime equality compares ticks only, so assigning equal ticks with a different
				// DateTimeKind returns early and leaves the stored Kind unchanged.
				if (mDataEHoraDaEntrada == value) return;
				mDataEHoraDaEntrada = value;
				NotifyPropertyChanged(nameof(DataEHoraDaEntrada));
			}
		}

		[Column]
		public DateTime? DataEHoraDaSaida
		{
			get => mDataEHoraDaSaida;
			set
			{
				// When comparing two DateTime? values, both null is equal, and null against a date
				// is a change.
				if (mDataEHoraDaSaida == value) return;
				mDataEHoraDaSaida = value;
				NotifyPropertyChanged(nameof(DataEHoraDaSaida));
			}
		}

		[Column]
		public decimal PesoNaEntrada
		{
			get => mPesoNaEntrada;
			set
			{
				// Decimal equality ignores trailing zeros: 1000.0 and 1000.00 are equal, so the
				// stored scale is kept.
				if (mPesoNaEntrada == value) return;
				mPesoNaEntrada = value;
				NotifyPropertyChanged(nameof(PesoNaEntrada));
			}
		}

		[Column]
		public decimal? PesoNaSaida
		{
			get => mPesoNaSaida;
			set
			{
				if (mPesoNaSaida == value) return;
				mPesoNaSaida = value;
				NotifyPropertyChanged(nameof(PesoNaSaida));
			}
		}

		[Column]
		public decimal? PesoLiquido
		{
			get => mPesoLiquido;
			set
			{
				// The value is stored as given; nothing here derives it from PesoNaEntrada and
				// PesoNaSaida.
				if (mPesoLiquido == value) return;
				mPesoLiquido = value;
				NotifyPropertyChanged(nameof(PesoLiquido));
			}
		}

		[Column]
		public DateTime? DataEHoraDaEmissaoDoTicket
		{
			get => mDataEHoraDaEmissaoDoTicket;
			set
			{
				if (mDataEHoraDaEmissaoDoTicket == value) return;
				mDataEHoraDaEmissaoDoTicket = value;
				NotifyPropertyChanged(nameof(DataEHoraDaEmissaoDoTicket));
			}
		}

		[Column]
		public DateTime? DataEHoraDoCancelamento
		{
			get => mDataEHoraDoCancelamento;
			set
			{
				if (mDataEHoraDoCancelamento == value) return;
				mDataEHoraDoCancelamento = value;
				NotifyPropertyChanged(nameof(DataEHoraDoCancelamento));
			}
		}

		[Column]
		public int? IdItemDeEstoque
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
		public string Observacoes
		{
			get => mObservacoes;
			set
			{
				if (String.Equals(mObservacoes, value, StringComparison.Ordinal)) return;
				mObservacoes = value;
				NotifyPropertyChanged(nameof(Observacoes));
			}
		}

		#region IMembers

		/// <summary>
		/// Fields without an access modifier are private by default.
		/// </summary>
		int mId;
		byte[] mTimeStamp;
		int mIdBalanca;
		int mNumeroDoTicket;
		string mTipoDeMovimentacao;
		string mNomeDoMotorista;
		string mPrimeiraPlaca;
		string mSegundaPlaca;
		DateTime mDataEHoraDaEntrada;
		DateTime? mDataEHoraDaSaida;
		decimal mPesoNaEntrada;
		decimal? mPesoNaSaida;
		decimal? mPesoLiquido;
		DateTime? mDataEHoraDaEmissaoDoTicket;
		DateTime? mDataEHoraDoCancelamento;
		int? mIdItemDeEstoque;
		int? mIdLavoura;
		string mObservacoes;

		#endregion
	}
}
