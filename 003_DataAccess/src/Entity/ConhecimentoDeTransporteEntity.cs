using System;
using System.Data.Linq.Mapping;
using Domain.entity;

namespace DataAccess.Entity
{
	/// <summary>
	/// Maps one row of ConhecimentoDeTransporte (bills of lading of purchases). IdAnoAgricola is the
	/// agricultural year the document is accounted in (see ReclassificacaoDeAnoAgricolaRepository).
	/// </summary>
	[Table(Name = "ConhecimentoDeTransporte")]
	public class ConhecimentoDeTransporteEntity : BasicEntity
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

		/// <summary>
		/// The document the bill of lading carried (e.g. "Nota Fiscal de Fornecedor" and its Id).
		/// </summary>
		[Column]
		public string Origem { get; set; }

		[Column]
		public int? IdOrigem { get; set; }

		[Column]
		public int IdEmpresa { get; set; }

		[Column]
		public int IdTransportador { get; set; }

		[Column]
		public string Numero { get; set; }

		[Column]
		public DateTime DataDeEmissao { get; set; }

		[Column]
		public decimal Valor { get; set; }

		[Column]
		public int? IdItemDeOrdemDeCompra { get; set; }

		[Column]
		public decimal Quantidade { get; set; }

		[Column]
		public DateTime? DataDeLiquidacao { get; set; }

		private int mId;
		private byte[] mTimeStamp;
		private int? mIdAnoAgricola;
	}
}
