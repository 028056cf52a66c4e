/*
 * LINQ to SQL mapping of a shipment of a packing production order, with its date and free-text
 * notes. Setters keep the private field and raise PropertyChanged only on a real change. Id is
 * generated by the database on insert, and TimeStamp is the version checked on update.
 */
using System;
using System.Data.Linq.Mapping;
using Domain.entity;

namespace DataAccess.Entity
{
	/// <summary>
	/// Maps one row of ExpedicaoPacking, a shipment of pallets of a packing production order.
	/// </summary>
	[Table(Name = "ExpedicaoPacking")]
	public class ExpedicaoPackingEntity : BasicEntity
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
		public int IdOrdemDeProducao
		{
			get => mIdOrdemDeProducao;
			set
			{
				if (mIdOrdemDeProducao == value) return;
				mIdOrdemDeProducao = value;
				NotifyPropertyChanged(nameof(IdOrdemDeProducao));
			}
		}

		[Column]
		public DateTime DataDaExpedicao
		{
			get => mDataDaExpedicao;
			set
			{
				if (Equals(mDataDaExpedicao, value)) return;
				mDataDaExpedicao = value;
				NotifyPropertyChanged(nameof(DataDaExpedicao));
			}
		}

		[Column]
		public string Observacoes
		{
			get => mObservacoes;
			set
			{
				// object.Equals dispatches to string equality, which is ordinal, so this behaves
				// like the String.Equals checks elsewhere; null against null counts as no change.
				if (Equals(mObservacoes, value)) return;
				mObservacoes = value;
				NotifyPropertyChanged(nameof(Observacoes));
			}
		}

		private int mId;
		private byte[] mTimeStamp;
		private int mIdOrdemDeProducao;
		private DateTime mDataDaExpedicao;
		private string mObservacoes;
	}
}
