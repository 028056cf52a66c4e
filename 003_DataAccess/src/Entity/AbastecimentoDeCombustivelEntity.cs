/*
 * Maps fuel-filling rows for LINQ to SQL with a database-generated key and a row version. Only Id,
 * TimeStamp and IdAnoAgricola raise change notifications; the other columns are plain
 * auto-properties that raise nothing when set.
 */
using System;
using System.Data.Linq.Mapping;
using Domain.entity;

namespace DataAccess.Entity
{
	/// <summary>
	/// Maps one row of AbastecimentoDeCombustivel (fuel fillings). IdAnoAgricola is the
	/// agricultural year the document is accounted in (see ReclassificacaoDeAnoAgricolaRepository).
	/// </summary>
	[Table(Name = "AbastecimentoDeCombustivel")]
	public class AbastecimentoDeCombustivelEntity : BasicEntity
	{
		/// <summary>
		/// IsDbGenerated means the DataContext reads the new Id back after insert and assigns it
		/// through this setter.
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
				// object.Equals on byte arrays compares references, so a new array with the same
				// bytes still counts as a change and notifies.
				if (Equals(mTimeStamp, value)) return;
				mTimeStamp = value;
				NotifyPropertyChanged(nameof(TimeStamp));
			}
		}

		[Column]
		public int? IdAnoAgricola
		{
			get => mIdAnoAgricola;
			set
			{
				// Nullable.Equals treats two nulls as equal, so clearing a year that is already
				// null raises nothing.
				if (Nullable.Equals(mIdAnoAgricola, value)) return;
				mIdAnoAgricola = value;
				NotifyPropertyChanged(nameof(IdAnoAgricola));
			}
		}

		[Column]
		public DateTime DataReferencia { get; set; }

		[Column]
		public int IdLocalDeArmazenagem { get; set; }

		[Column]
		public int IdItemDeEstoque { get; set; }

		[Column]
		public int IdItemDeImobilizado { get; set; }

		[Column]
		public decimal Quantidade { get; set; }

		[Column]
		public int IdContaDebito { get; set; }

		[Column]
		public int? IdCentroDeCusto { get; set; }

		private int mId;
		private byte[] mTimeStamp;
		private int? mIdAnoAgricola;
	}
}
