/*
 * Maps feed-batch rows for LINQ to SQL. Each mapped property writes its backing field and calls
 * BasicEntity's NotifyPropertyChanged only when the value differs. The DataContext supplies Id
 * after insert and keeps TimeStamp as the row version.
 */
using System;
using System.Data.Linq.Mapping;
using Domain.entity;

namespace DataAccess.Entity
{
	/// <summary>
	/// Maps one row of BateladaDeRacao: a batch of feed of one stock item (IdItemDeEstoque) produced
	/// on a day; its ingredients are consumed by the stock movements of origin ProducaoDeRacao.
	/// </summary>
	[Table(Name = "BateladaDeRacao")]
	public class BateladaDeRacaoEntity : BasicEntity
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
		public DateTime DataDeProducao
		{
			get => mDataDeProducao;
			set
			{
				if (mDataDeProducao == value) return;
				mDataDeProducao = value;
				NotifyPropertyChanged(nameof(DataDeProducao));
			}
		}

		/// <summary>
		/// Nothing here keeps NumeroDaBatelada unique per production day; it is stored as set.
		/// </summary>
		[Column]
		public int NumeroDaBatelada
		{
			get => mNumeroDaBatelada;
			set
			{
				if (mNumeroDaBatelada == value) return;
				mNumeroDaBatelada = value;
				NotifyPropertyChanged(nameof(NumeroDaBatelada));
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
		public decimal QuantidadeAProduzir
		{
			get => mQuantidadeAProduzir;
			set
			{
				// decimal == compares values regardless of scale, so changing 10.0 to 10.00 raises
				// no notification.
				if (mQuantidadeAProduzir == value) return;
				mQuantidadeAProduzir = value;
				NotifyPropertyChanged(nameof(QuantidadeAProduzir));
			}
		}

		[Column]
		public decimal? QuantidadeProduzida
		{
			get => mQuantidadeProduzida;
			set
			{
				// The lifted == makes null equal only to null, so QuantidadeProduzida going from
				// null to 0 counts as a change. The planned QuantidadeAProduzir, by contrast, can
				// never be null.
				if (mQuantidadeProduzida == value) return;
				mQuantidadeProduzida = value;
				NotifyPropertyChanged(nameof(QuantidadeProduzida));
			}
		}

		#region IMembers

		/// <summary>
		/// These are the backing fields; writing them directly skips the notification.
		/// </summary>
		int mId;
		byte[] mTimeStamp;
		DateTime mDataDeProducao;
		int mNumeroDaBatelada;
		int mIdItemDeEstoque;
		decimal mQuantidadeAProduzir;
		decimal? mQuantidadeProduzida;

		#endregion
	}
}
