/*
 * Maps a management accounting entry header to a LINQ to SQL row whose properties notify on
 * change. Every setter compares the incoming value with its backing field first and calls
 * NotifyPropertyChanged only when they differ. Strings compare ordinally, while value types and
 * nullables compare with ==. The backing fields are gathered at the end of the class.
 */
using System;
using System.Data.Linq.Mapping;
using Domain.entity;

namespace DataAccess.Entity
{
	/// <summary>
	/// Maps one row of LancamentoContabil: the header of a management accounting entry; its lines
	/// are rows of PartidaContabil. DataEHoraAtualizacao is when the row was last written.
	/// </summary>
	[Table(Name = "LancamentoContabil")]
	public class LancamentoContabilEntity : BasicEntity
	{
		/// <summary>
		/// The database generates Id on insert, and LINQ to SQL copies it back into this property
		/// after submit.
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
		/// Version column that LINQ to SQL uses for optimistic concurrency on update and delete;
		/// its value comes from the database, not from the application.
		/// </summary>
		[Column(IsVersion = true)]
		public override byte[] TimeStamp
		{
			get => mTimeStamp;
			set
			{
				// Arrays are compared by reference here, so a refreshed array with identical bytes
				// still notifies.
				if (Equals(mTimeStamp, value)) return;
				mTimeStamp = value;
				NotifyPropertyChanged(nameof(TimeStamp));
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

		/// <summary>
		/// DateTime == compares ticks only, so the same instant with a different Kind is not
		/// treated as a change.
		/// </summary>
		[Column]
		public DateTime DataReferencia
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
		public string Historico
		{
			get => mHistorico;
			set
			{
				// The comparison is ordinal and case-sensitive, so "NF 10" and "nf 10" differ, and
				// null versus the empty string also counts as a change.
				if (String.Equals(mHistorico, value, StringComparison.Ordinal)) return;
				mHistorico = value;
				NotifyPropertyChanged(nameof(Historico));
			}
		}

		[Column]
		public string NumeroDocumento
		{
			get => mNumeroDocumento;
			set
			{
				if (String.Equals(mNumeroDocumento, value, StringComparison.Ordinal)) return;
				mNumeroDocumento = value;
				NotifyPropertyChanged(nameof(NumeroDocumento));
			}
		}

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
		public decimal? Valor
		{
			get => mValor;
			set
			{
				// Lifted == on decimal? treats null == null as true and null against 0 as false.
				// It also treats 1.0m == 1.00m as true, so a change of scale alone raises nothing.
				if (mValor == value) return;
				mValor = value;
				NotifyPropertyChanged(nameof(Valor));
			}
		}

		[Column]
		public decimal? QuantidadeTotal
		{
			get => mQuantidadeTotal;
			set
			{
				if (mQuantidadeTotal == value) return;
				mQuantidadeTotal = value;
				NotifyPropertyChanged(nameof(QuantidadeTotal));
			}
		}

		[Column]
		public bool IsPrevisao
		{
			get => mIsPrevisao;
			set
			{
				if (mIsPrevisao == value) return;
				mIsPrevisao = value;
				NotifyPropertyChanged(nameof(IsPrevisao));
			}
		}

		[Column]
		public bool IsTransferenciaDeSaldo
		{
			get => mIsTransferenciaDeSaldo;
			set
			{
				if (mIsTransferenciaDeSaldo == value) return;
				mIsTransferenciaDeSaldo = value;
				NotifyPropertyChanged(nameof(IsTransferenciaDeSaldo));
			}
		}

		[Column]
		public int? IdUsuario
		{
			get => mIdUsuario;
			set
			{
				if (mIdUsuario == value) return;
				mIdUsuario = value;
				NotifyPropertyChanged(nameof(IdUsuario));
			}
		}

		[Column]
		public DateTime? DataEHoraAtualizacao
		{
			get => mDataEHoraAtualizacao;
			set
			{
				// The same lifted comparison applies to DateTime?, so writing null over null is
				// ignored.
				if (mDataEHoraAtualizacao == value) return;
				mDataEHoraAtualizacao = value;
				NotifyPropertyChanged(nameof(DataEHoraAtualizacao));
			}
		}

		#region IMembers

		int mId;
		byte[] mTimeStamp;
		int mIdEmpresa;
		int mIdAnoAgricola;
		DateTime mDataReferencia;
		string mHistorico;
		string mNumeroDocumento;
		string mOrigem;
		int mIdOrigem;
		decimal? mValor;
		decimal? mQuantidadeTotal;
		bool mIsPrevisao;
		bool mIsTransferenciaDeSaldo;
		int? mIdUsuario;
		DateTime? mDataEHoraAtualizacao;

		#endregion
	}
}
