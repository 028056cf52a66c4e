/*
 * Maps one ValorDeMoeda row for LINQ to SQL: a currency by id, a date, and its buying and selling
 * values. Setters store the value and call NotifyPropertyChanged only when it changes.
 */
using System;
using System.Data.Linq.Mapping;
using Domain.entity;

namespace DataAccess.Entity
{
	/// <summary>
	/// Maps one row of ValorDeMoeda: the rate of a currency in reais on one date.
	/// </summary>
	[Table(Name = "ValorDeMoeda")]
	public class ValorDeMoedaEntity : BasicEntity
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
		public int IdMoeda
		{
			get => mIdMoeda;
			set
			{
				if (mIdMoeda == value) return;
				mIdMoeda = value;
				NotifyPropertyChanged(nameof(IdMoeda));
			}
		}

		[Column]
		public DateTime Data
		{
			get => mData;
			set
			{
				// DateTime == compares ticks only: the same day at midnight and at noon differ and
				// notify, while the same instant with another Kind does not.
				if (mData == value) return;
				mData = value;
				NotifyPropertyChanged(nameof(Data));
			}
		}

		[Column]
		public decimal ValorCompra
		{
			get => mValorCompra;
			set
			{
				// ValorCompra and ValorVenda are set independently. Decimal equality ignores
				// scale, so assigning 5.10 over 5.1 is skipped.
				if (mValorCompra == value) return;
				mValorCompra = value;
				NotifyPropertyChanged(nameof(ValorCompra));
			}
		}

		[Column]
		public decimal ValorVenda
		{
			get => mValorVenda;
			set
			{
				if (mValorVenda == value) return;
				mValorVenda = value;
				NotifyPropertyChanged(nameof(ValorVenda));
			}
		}

		private int mId;
		private byte[] mTimeStamp;
		private int mIdMoeda;
		private DateTime mData;
		private decimal mValorCompra;
		private decimal mValorVenda;
	}
}
