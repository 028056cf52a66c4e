/*
 * Holds one fleet service-order task as a LINQ to SQL row whose properties notify listeners when
 * they change. Each setter returns early when the new value equals the stored one, so
 * NotifyPropertyChanged runs only on a real change.
 */
using System;
using System.Data.Linq.Mapping;
using Domain.entity;

namespace DataAccess.Entity
{
	/// <summary>
	/// Maps one row of ItemDeOrdemDeServicoFrotas: a task of a fleet service order.
	/// </summary>
	[Table(Name = "ItemDeOrdemDeServicoFrotas")]
	public class ItemDeOrdemDeServicoFrotasEntity : BasicEntity
	{
		/// <summary>
		/// IsDbGenerated means the database assigns Id on insert and LINQ to SQL writes it back
		/// here, so a new row that was never given an Id holds 0 until it is submitted.
		/// </summary>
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
				// Equals on two byte arrays compares references, so assigning a fresh array with
				// the same bytes still notifies.
				if (Equals(mTimeStamp, value)) return;
				mTimeStamp = value;
				NotifyPropertyChanged(nameof(TimeStamp));
			}
		}

		[Column]
		public int IdOrdemDeServico
		{
			get => mIdOrdemDeServico;
			set
			{
				if (mIdOrdemDeServico == value) return;
				mIdOrdemDeServico = value;
				NotifyPropertyChanged(nameof(IdOrdemDeServico));
			}
		}

		[Column]
		public string Tarefa
		{
			get => mTarefa;
			set
			{
				if (Equals(mTarefa, value)) return;
				mTarefa = value;
				NotifyPropertyChanged(nameof(Tarefa));
			}
		}

		[Column]
		public string Proximidade
		{
			get => mProximidade;
			set
			{
				if (Equals(mProximidade, value)) return;
				mProximidade = value;
				NotifyPropertyChanged(nameof(Proximidade));
			}
		}

		private int mId;
		private byte[] mTimeStamp;
		private int mIdOrdemDeServico;
		private string mTarefa;
		private string mProximidade;
	}
}
