/*
 * Maps fleet service-order time entries for LINQ to SQL. Each mapped property compares before
 * writing its backing field, so a notification is raised only on a real change. The DataContext
 * fills in the generated Id after insert and keeps TimeStamp as the row version.
 */
using System;
using System.Data.Linq.Mapping;
using Domain.entity;

namespace DataAccess.Entity
{
	/// <summary>
	/// Maps one row of ApontamentoDeTempoDeOrdemDeServicoFrotas: a time entry of an item of a fleet service order.
	/// </summary>
	[Table(Name = "ApontamentoDeTempoDeOrdemDeServicoFrotas")]
	public class ApontamentoDeTempoDeOrdemDeServicoFrotasEntity : BasicEntity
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
		public int IdItemDeOrdemDeServico
		{
			get => mIdItemDeOrdemDeServico;
			set
			{
				if (mIdItemDeOrdemDeServico == value) return;
				mIdItemDeOrdemDeServico = value;
				NotifyPropertyChanged(nameof(IdItemDeOrdemDeServico));
			}
		}

		/// <summary>
		/// DateTime equality compares ticks only and ignores Kind, so a value with equal ticks but
		/// a different Kind raises nothing.
		/// </summary>
		[Column]
		public DateTime DataEHoraInicio
		{
			get => mDataEHoraInicio;
			set
			{
				if (mDataEHoraInicio == value) return;
				mDataEHoraInicio = value;
				NotifyPropertyChanged(nameof(DataEHoraInicio));
			}
		}

		/// <summary>
		/// DataEHoraTermino is nullable while the start is not, so an entry can be stored with a
		/// start and no end.
		/// </summary>
		[Column]
		public DateTime? DataEHoraTermino
		{
			get => mDataEHoraTermino;
			set
			{
				if (mDataEHoraTermino == value) return;
				mDataEHoraTermino = value;
				NotifyPropertyChanged(nameof(DataEHoraTermino));
			}
		}

		private int mId;
		private byte[] mTimeStamp;
		private int mIdItemDeOrdemDeServico;
		private DateTime mDataEHoraInicio;
		private DateTime? mDataEHoraTermino;
	}
}
