/*
 * Holds one accounting rule as a LINQ to SQL row, mapping a Categoria string to a debit account, a
 * credit account and an optional cost centre.
 */
using System;
using System.Data.Linq.Mapping;
using Domain.entity;

namespace DataAccess.Entity
{
	/// <summary>
	/// Maps one row of RegraDeContabilizacaoDeComprasJMK: how a JMK purchase of a category is accounted.
	/// </summary>
	[Table(Name = "RegraDeContabilizacaoDeComprasJMK")]
	public class RegraDeContabilizacaoDeComprasJMKEntity : BasicEntity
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

		/// <summary>
		/// These auto-properties never call NotifyPropertyChanged, unlike Id and TimeStamp, so
		/// changes to them raise no notification.
		/// </summary>
		[Column]
		public string Categoria { get; set; }

		[Column]
		public int IdContaContabilDebito { get; set; }

		[Column]
		public int? IdCentroDeCusto { get; set; }

		[Column]
		public int IdContaContabilCredito { get; set; }
	}
}
