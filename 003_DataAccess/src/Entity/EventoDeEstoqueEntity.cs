/*
 * LINQ to SQL mapping of a stock event keyed by storage location, stock item and optional lot. It
 * records before-and-after pairs for quantity, value and average cost, together with the event
 * type, a timestamp and a reference date, so each row shows both sides of the change on its own.
 * All setters store into private fields and raise PropertyChanged only when the value differs.
 */
using System;
using System.Data.Linq.Mapping;
using Domain.entity;

namespace DataAccess.Entity
{
	/// <summary>
	/// Maps one row of EventoDeEstoque: a change of the balance or average cost of a stock card
	/// (Domain.Evento.EventoBO), saved in the transaction of the movements that caused it.
	/// </summary>
	[Table(Name = "EventoDeEstoque")]
	public class EventoDeEstoqueEntity : BasicEntity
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

		/// <summary>
		/// The event kind is free text compared ordinally, so a change in letter case alone raises
		/// PropertyChanged.
		/// </summary>
		[Column]
		public string Tipo
		{
			get => mTipo;
			set
			{
				if (string.Equals(mTipo, value, StringComparison.Ordinal)) return;
				mTipo = value;
				NotifyPropertyChanged(nameof(Tipo));
			}
		}

		/// <summary>
		/// This timestamp and DataReferencia are stored and notified independently, and nothing
		/// here keeps them in step.
		/// </summary>
		[Column]
		public DateTime DataEHora
		{
			get => mDataEHora;
			set
			{
				if (mDataEHora == value) return;
				mDataEHora = value;
				NotifyPropertyChanged(nameof(DataEHora));
			}
		}

		/// <summary>
		/// The location and item keys are non-nullable, so every event names both; each reads 0
		/// until it is set.
		/// </summary>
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

		/// <summary>
		/// This is an optional lot key. Nullable.Equals treats null against null as equal, so
		/// clearing it again raises nothing.
		/// </summary>
		[Column]
		public int? IdLote
		{
			get => mIdLote;
			set
			{
				if (Nullable.Equals(mIdLote, value)) return;
				mIdLote = value;
				NotifyPropertyChanged(nameof(IdLote));
			}
		}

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

		/// <summary>
		/// Each ...Anterior column sits beside its new counterpart. This class stores both values
		/// as assigned and neither computes one from the other nor checks that they differ.
		/// </summary>
		[Column]
		public decimal QuantidadeAnterior
		{
			get => mQuantidadeAnterior;
			set
			{
				if (mQuantidadeAnterior == value) return;
				mQuantidadeAnterior = value;
				NotifyPropertyChanged(nameof(QuantidadeAnterior));
			}
		}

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
		public decimal ValorAnterior
		{
			get => mValorAnterior;
			set
			{
				if (mValorAnterior == value) return;
				mValorAnterior = value;
				NotifyPropertyChanged(nameof(ValorAnterior));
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

		[Column]
		public decimal CustoMedioAnterior
		{
			get => mCustoMedioAnterior;
			set
			{
				if (mCustoMedioAnterior == value) return;
				mCustoMedioAnterior = value;
				NotifyPropertyChanged(nameof(CustoMedioAnterior));
			}
		}

		/// <summary>
		/// Decimal equality ignores scale, so changing 2.50 to 2.5 raises no notification.
		/// </summary>
		[Column]
		public decimal CustoMedio
		{
			get => mCustoMedio;
			set
			{
				if (mCustoMedio == value) return;
				mCustoMedio = value;
				NotifyPropertyChanged(nameof(CustoMedio));
			}
		}

		private int mId;
		private byte[] mTimeStamp;
		private string mTipo;
		private DateTime mDataEHora;
		private int mIdLocalDeArmazenagem;
		private int mIdItemDeEstoque;
		private int? mIdLote;
		private DateTime mDataReferencia;
		private decimal mQuantidadeAnterior;
		private decimal mQuantidade;
		private decimal mValorAnterior;
		private decimal mValor;
		private decimal mCustoMedioAnterior;
		private decimal mCustoMedio;
	}
}
