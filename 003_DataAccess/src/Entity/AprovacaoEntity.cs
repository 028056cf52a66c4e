/*
 * Maps approval rows for LINQ to SQL. Only Id and TimeStamp notify on change; the other columns
 * are plain auto-properties that raise nothing when set.
 */
using System;
using System.Data.Linq.Mapping;
using Domain.entity;

namespace DataAccess.Entity
{
	/// <summary>
	/// Maps one row of Aprovacao: a request for approval of an operation and its decision.
	/// </summary>
	[Table(Name = "Aprovacao")]
	public class AprovacaoEntity : BasicEntity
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
		public int CodigoDaOperacao { get; set; }

		[Column]
		public int? IdOrigem { get; set; }

		[Column]
		public int? IdEmpresa { get; set; }

		[Column]
		public int IdUsuarioSolicitante { get; set; }

		[Column]
		public DateTime DataDaSolicitacao { get; set; }

		/// <summary>
		/// IdUsuarioAvaliador and DataDaAvaliacao are nullable, unlike the requester fields, so a
		/// row can be stored with neither an evaluator nor an evaluation date.
		/// </summary>
		[Column]
		public int? IdUsuarioAvaliador { get; set; }

		[Column]
		public DateTime? DataDaAvaliacao { get; set; }

		[Column]
		public int CodigoDaSituacao { get; set; }

		[Column]
		public string Dados { get; set; }
	}
}
