/*
 * Maps one PagamentoDeTitulo row to LINQ to SQL: the IdContaAPagar it settles, the payment date,
 * an optional bank account and the amounts of the payment. Only Id and TimeStamp call
 * NotifyPropertyChanged; every other column is an auto-property.
 */
using System;
using System.Data.Linq.Mapping;
using Domain.entity;

namespace DataAccess.Entity
{
	/// <summary>
	/// Maps one row of PagamentoDeTitulo: a payment of a payable.
	/// </summary>
	[Table(Name = "PagamentoDeTitulo")]
	public class PagamentoDeTituloEntity : BasicEntity
	{
		private int mId;
		private byte[] mTimeStamp;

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
		public int IdContaAPagar { get; set; }

		[Column]
		public DateTime DataPagamento { get; set; }

		[Column]
		public int? IdContaCorrente { get; set; }

		/// <summary>
		/// Each amount column is stored on its own. Nothing in this class derives ValorPago from
		/// the principal, interest, fine, other additions and discounts.
		/// </summary>
		[Column]
		public decimal ValorPrincipal { get; set; }

		[Column]
		public decimal ValorDosJuros { get; set; }

		[Column]
		public decimal ValorDaMulta { get; set; }

		[Column]
		public decimal ValorDeOutrosAcrescimos { get; set; }

		[Column]
		public decimal ValorDosDescontos { get; set; }

		[Column]
		public decimal ValorPago { get; set; }
	}
}
