/*
 * LINQ to SQL mapping of a situation change on a fleet service order, with its time, user and
 * situation text. Only Id and TimeStamp notify listeners; the four other columns are
 * auto-properties, so assigning them raises no PropertyChanged.
 */
using System;
using System.Data.Linq.Mapping;
using Domain.entity;

namespace DataAccess.Entity
{
	/// <summary>
	/// Maps one row of EventoDeIntegracaoFrotas: a change of situation of a fleet service order.
	/// </summary>
	[Table(Name = "EventoDeIntegracaoFrotas")]
	public class EventoDeIntegracaoFrotasEntity : BasicEntity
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
		public int IdOrdemDeServico { get; set; }

		[Column]
		public DateTime DataEHora { get; set; }

		[Column]
		public int IdUsuario { get; set; }

		/// <summary>
		/// The situation is kept as free text, and its value is not checked here.
		/// </summary>
		[Column]
		public string Situacao { get; set; }

		private int mId;
		private byte[] mTimeStamp;
	}
}
