using System;
using System.Data.Linq.Mapping;
using Domain.entity;

namespace DataAccess.Entity
{
	/// <summary>
	/// Maps one row of AgendaDeObrigacao: an obligation with its due date, state and the user assigned to it.
	/// </summary>
	[Table(Name = "AgendaDeObrigacao")]
	public class AgendaDeObrigacaoEntity : BasicEntity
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

		[Column]
		public string Descricao { get; set; }

		[Column]
		public DateTime DataDeVencimento { get; set; }

		[Column]
		public string Situacao { get; set; }

		[Column]
		public int IdUsuarioResponsavel { get; set; }

		[Column]
		public int DiasDeAntecedencia { get; set; }
	}
}
