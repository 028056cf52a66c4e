/*
 * Maps a ConsumoDeRacoes row: on a date, a company's lot consumes a quantity of a stock item from
 * a storage location, at a value. Every setter returns early on an equal value, and otherwise
 * stores the value and calls NotifyPropertyChanged.
 */
using System;
using System.Data.Linq.Mapping;
using Domain.entity;

namespace DataAccess.Entity
{
	/// <summary>
	/// Maps one row of ConsumoDeRacoes: feed consumed by a lot of animals, taken from a storage location.
	/// </summary>
	[Table(Name = "ConsumoDeRacoes")]
	public class ConsumoDeRacoesEntity : BasicEntity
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
				// DateTime == compares ticks, so a value that differs only in time of day counts
				// as a change and notifies.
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

		/// <summary>
		/// All four link Ids are required ints, and a new instance holds 0 in each until it is
		/// assigned.
		/// </summary>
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
		public int IdLocalDeArmazenagem
		{
			get => mIdLocalDeArmazenagem;
			set
			{
				if (mIdLocalDeArmazenagem == value) return;
				mIdLocalDeArmazenagem = value;
				NotifyPropertyChanged(nameof(IdLocalDeArmazenagem));
			}
		}

		/// <summary>
		/// Quantidade and Valor are stored side by side, and nothing here computes one from the
		/// other. A per-unit value would be Valor / Quantidade, for example 250 / 50 = 5, and it is
		/// undefined when Quantidade is 0.
		/// </summary>
		[Column]
		public decimal Quantidade
		{
			get => mQuantidade;
			set
			{
				if (mQuantidade == value) return;
				mQuantidade = value;
				NotifyPropertyChanged(nameof(Quantidade));
			}
		}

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

		private int mId;
		private byte[] mTimeStamp;
		private DateTime mData;
		private int mIdEmpresa;
		private int mIdLote;
		private int mIdItemDeEstoque;
		private int mIdLocalDeArmazenagem;
		private decimal mQuantidade;
		private decimal mValor;
	}
}
