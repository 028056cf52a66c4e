/*
 * Maps one ParcelaDeItemDeContratoDeServicos row to LINQ to SQL: a numbered instalment of a
 * contract item, with a due date and an amount. Each setter returns early on an equal value and
 * otherwise stores it and calls NotifyPropertyChanged with the property name.
 */
using System;
using System.Data.Linq.Mapping;
using Domain.entity;

namespace DataAccess.Entity
{
	/// <summary>
	/// Maps one row of ParcelaDeItemDeContratoDeServicos, an instalment of a contract item.
	/// </summary>
	[Table(Name = "ParcelaDeItemDeContratoDeServicos")]
	public class ParcelaDeItemDeContratoDeServicosEntity : BasicEntity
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
		public int IdItem
		{
			get => mIdItem;
			set
			{
				if (mIdItem == value) return;
				mIdItem = value;
				NotifyPropertyChanged(nameof(IdItem));
			}
		}

		[Column]
		public int Numero
		{
			get => mNumero;
			set
			{
				// Numero is a plain int. This class does not check that the numbers are unique per
				// IdItem or consecutive.
				if (mNumero == value) return;
				mNumero = value;
				NotifyPropertyChanged(nameof(Numero));
			}
		}

		[Column]
		public DateTime DataDeVencimento
		{
			get => mDataDeVencimento;
			set
			{
				if (mDataDeVencimento == value) return;
				mDataDeVencimento = value;
				NotifyPropertyChanged(nameof(DataDeVencimento));
			}
		}

		[Column]
		public decimal Valor
		{
			get => mValor;
			set
			{
				// Decimal == compares by value: 100 and 100.00 are equal, so assigning one over
				// the other is skipped.
				if (mValor == value) return;
				mValor = value;
				NotifyPropertyChanged(nameof(Valor));
			}
		}

		private int mId;
		private byte[] mTimeStamp;
		private int mIdItem;
		private int mNumero;
		private DateTime mDataDeVencimento;
		private decimal mValor;
	}
}
