/*
 * Maps one row per restart of a fixed-asset item's hour meter or odometer. Setters store and
 * notify only when the value changes.
 */
using System;
using System.Data.Linq.Mapping;
using Domain.entity;

namespace DataAccess.Entity
{
	/// <summary>
	/// Maps one row of ZeramentoDeHorimetroOdometro: the date from which an item's hour meter or odometer
	/// restarted at zero.
	/// </summary>
	[Table(Name = "ZeramentoDeHorimetroOdometro")]
	public class ZeramentoDeHorimetroOdometroEntity : BasicEntity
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

		/// <summary>
		/// IsVersion makes this column the row version LINQ to SQL checks on update and delete.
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
		public int IdItemDeImobilizado
		{
			get => mIdItemDeImobilizado;
			set
			{
				if (mIdItemDeImobilizado == value) return;
				mIdItemDeImobilizado = value;
				NotifyPropertyChanged(nameof(IdItemDeImobilizado));
			}
		}

		[Column]
		public DateTime DataDeReferencia
		{
			get => mDataDeReferencia;
			set
			{
				// DateTime == compares ticks, so the same date with only a different Kind is not a
				// change.
				if (mDataDeReferencia == value) return;
				mDataDeReferencia = value;
				NotifyPropertyChanged(nameof(DataDeReferencia));
			}
		}

		private int mId;
		private byte[] mTimeStamp;
		private int mIdItemDeImobilizado;
		private DateTime mDataDeReferencia;
	}
}
