/*
 * LINQ to SQL mapping of a delivery that ties a purchase-order item to a bill of lading, with
 * date, quantity and value. Only Id and TimeStamp raise PropertyChanged; the five other columns
 * are auto-properties whose changes send no notification.
 */
using System;
using System.Data.Linq.Mapping;
using Domain.entity;

namespace DataAccess.Entity
{
	/// <summary>
	/// Maps one row of EntregaDeCompra: a purchase order item delivered by a bill of lading.
	/// </summary>
	[Table(Name = "EntregaDeCompra")]
	public class EntregaDeCompraEntity : BasicEntity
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
		public int IdItemDeOrdemDeCompra { get; set; }

		[Column]
		public int IdConhecimentoDeTransporte { get; set; }

		[Column]
		public DateTime Data { get; set; }

		[Column]
		public decimal Quantidade { get; set; }

		[Column]
		public decimal Valor { get; set; }

		/// <summary>
		/// These backing fields exist only for the two notifying properties.
		/// </summary>
		private int mId;
		private byte[] mTimeStamp;
	}
}
