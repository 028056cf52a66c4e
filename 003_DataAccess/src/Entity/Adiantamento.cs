using System;
using System.Data.Linq.Mapping;

namespace Domain.entity
{
	/// <summary>
	/// Maps one row of Adiantamento (advances to suppliers), kept under the name and namespace the
	/// callers use (Domain.entity). IdAnoAgricola is the agricultural year the document is accounted
	/// in (see ReclassificacaoDeAnoAgricolaRepository).
	/// </summary>
	[Table(Name = "Adiantamento")]
	public class Adiantamento : BasicEntity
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
		public int? IdAnoAgricola
		{
			get => mIdAnoAgricola;
			set
			{
				if (Nullable.Equals(mIdAnoAgricola, value)) return;
				mIdAnoAgricola = value;
				NotifyPropertyChanged(nameof(IdAnoAgricola));
			}
		}

		[Column]
		public int IdEmpresa { get; set; }

		[Column]
		public int IdContaDeAdiantamento { get; set; }

		[Column]
		public int IdContaContabil { get; set; }

		[Column]
		public int? IdClienteFornecedor { get; set; }

		[Column]
		public DateTime Data { get; set; }

		[Column]
		public decimal Valor { get; set; }

		[Column]
		public string Historico { get; set; }

		[Column]
		public string Origem { get; set; }

		[Column]
		public int? IdOrigem { get; set; }

		private int mId;
		private byte[] mTimeStamp;
		private int? mIdAnoAgricola;
	}
}
