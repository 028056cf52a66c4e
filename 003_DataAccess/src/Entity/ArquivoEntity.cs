/*
 * Maps stored-file rows for LINQ to SQL. Id and TimeStamp notify on change, and the remaining
 * columns are plain auto-properties.
 */
using System;
using System.Data.Linq.Mapping;
using Domain.entity;

namespace DataAccess.Entity
{
	/// <summary>
	/// Maps one row of Arquivo: a stored document, in a folder and/or linked to a record.
	/// </summary>
	[Table(Name = "Arquivo")]
	public class ArquivoEntity : BasicEntity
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
		public int? IdPasta { get; set; }

		[Column]
		public string Nome { get; set; }

		[Column]
		public string Extensao { get; set; }

		[Column]
		public string Origem { get; set; }

		[Column]
		public int? IdOrigem { get; set; }

		/// <summary>
		/// DataEHora is non-nullable, so a file whose date was never set is saved with
		/// DateTime.MinValue.
		/// </summary>
		[Column]
		public DateTime DataEHora { get; set; }

		[Column]
		public int? IdUsuario { get; set; }

		/// <summary>
		/// Conteudo is an ordinary column, not a deferred one, so the whole content is read with
		/// every row of this entity that a query returns.
		/// </summary>
		[Column]
		public byte[] Conteudo { get; set; }
	}
}
