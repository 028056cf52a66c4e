/*
 * Maps one notice sent for an obligation entry: the linked agenda row, the moment, the user and
 * the message. Only Id and TimeStamp raise change notifications; the other columns are
 * auto-properties.
 */
using System;
using System.Data.Linq.Mapping;
using Domain.entity;

namespace DataAccess.Entity
{
	/// <summary>
	/// Maps one row of HistoricoDeNotificacaoDeObrigacao: a notice given of an obligation.
	/// </summary>
	[Table(Name = "HistoricoDeNotificacaoDeObrigacao")]
	public class HistoricoDeNotificacaoDeObrigacaoEntity : BasicEntity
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

		/// <summary>
		/// Version column for LINQ to SQL concurrency; the setter compares array references, so an
		/// equal copy of the bytes still notifies.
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
		public int IdAgendaDeObrigacao { get; set; }

		[Column]
		public DateTime DataEHora { get; set; }

		[Column]
		public int IdUsuario { get; set; }

		[Column]
		public string Mensagem { get; set; }
	}
}
