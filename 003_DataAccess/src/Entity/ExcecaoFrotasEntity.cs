/*
 * LINQ to SQL mapping of a fleet purchase that could not be accounted. It holds the purchase's
 * date, document, supplier, category and value alongside the reason and a resolved flag. Only Id
 * and TimeStamp raise PropertyChanged; the other columns are auto-properties without notification.
 */
using System;
using System.Data.Linq.Mapping;
using Domain.entity;

namespace DataAccess.Entity
{
	/// <summary>
	/// Maps one row of ExcecaoFrotas: a DORNEVO purchase that could not be accounted, with the reason.
	/// </summary>
	[Table(Name = "ExcecaoFrotas")]
	public class ExcecaoFrotasEntity : BasicEntity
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
		public int IdCompra { get; set; }

		[Column]
		public DateTime Data { get; set; }

		[Column]
		public string Documento { get; set; }

		[Column]
		public string Fornecedor { get; set; }

		[Column]
		public string Categoria { get; set; }

		[Column]
		public decimal Valor { get; set; }

		[Column]
		public string Motivo { get; set; }

		/// <summary>
		/// A new instance starts with this flag false, as bool defaults to false.
		/// </summary>
		[Column]
		public bool Resolvida { get; set; }
	}
}
