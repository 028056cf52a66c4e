/*
 * Maps rows of NotificacaoDoSistema for LINQ to SQL. Id and TimeStamp notify on change, while the
 * other columns are plain auto-properties.
 */
using System;
using System.Data.Linq.Mapping;
using Domain.entity;

namespace DataAccess.Entity
{
	/// <summary>
	/// Maps one row of NotificacaoDoSistema: a notice to a user, a profile or everyone.
	/// </summary>
	[Table(Name = "NotificacaoDoSistema")]
	public class NotificacaoDoSistemaEntity : BasicEntity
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
		/// These auto-properties raise no NotifyPropertyChanged when assigned. IdUsuario, IdPerfil
		/// and DataDeExpiracao may all be null.
		/// </summary>
		[Column]
		public DateTime DataEHora { get; set; }

		[Column]
		public string Titulo { get; set; }

		[Column]
		public string Mensagem { get; set; }

		[Column]
		public int? IdUsuario { get; set; }

		[Column]
		public int? IdPerfil { get; set; }

		[Column]
		public DateTime? DataDeExpiracao { get; set; }
	}
}
