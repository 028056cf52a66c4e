/*
 * Maps the fleet integration parameters row for LINQ to SQL: a company id and the server,
 * database, user and password of a connection. Id is generated by the database and TimeStamp is
 * the row version.
 */
using System;
using System.Data.Linq.Mapping;
using Domain.entity;

namespace DataAccess.Entity
{
	/// <summary>
	/// Maps one row of ParametrosDeIntegracaoFrotas: the single row of the DORNEVO fleet integration's parameters (origin database and company).
	/// </summary>
	[Table(Name = "ParametrosDeIntegracaoFrotas")]
	public class ParametrosDeIntegracaoFrotasEntity : BasicEntity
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
		/// Unlike Id and TimeStamp, these auto-properties raise no change notification when they
		/// are set.
		/// </summary>
		[Column]
		public int? IdEmpresa { get; set; }

		[Column]
		public string Servidor { get; set; }

		[Column]
		public string BancoDeDados { get; set; }

		[Column]
		public string Usuario { get; set; }

		[Column]
		public string Senha { get; set; }
	}
}
