/*
 * Maps an income-tax posting to a LINQ to SQL row whose properties notify on change. Apart from
 * Id, every setter compares with static object.Equals, which boxes value types and then uses their
 * own Equals. For these types that gives the same result as ==, and the notification still fires
 * only when the value differs.
 */
using System;
using System.Data.Linq.Mapping;
using Domain.entity;

namespace DataAccess.Entity
{
	/// <summary>
	/// Maps one row of LancamentoIRPF, an income-tax (IRPF) posting; IdOrigem is the accounting entry it was posted from.
	/// </summary>
	[Table(Name = "LancamentoIRPF")]
	public class LancamentoIRPFEntity : BasicEntity
	{
		/// <summary>
		/// Id is generated by the database and filled in by LINQ to SQL on insert.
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
				if (Equals(mTimeStamp, value)) return;
				mTimeStamp = value;
				NotifyPropertyChanged(nameof(TimeStamp));
			}
		}

		[Column]
		public int IdOrigem
		{
			get => mIdOrigem;
			set
			{
				if (Equals(mIdOrigem, value)) return;
				mIdOrigem = value;
				NotifyPropertyChanged(nameof(IdOrigem));
			}
		}

		[Column]
		public DateTime DataReferencia
		{
			get => mDataReferencia;
			set
			{
				// Boxed DateTime.Equals compares ticks, so two values that differ only in Kind
				// count as equal.
				if (Equals(mDataReferencia, value)) return;
				mDataReferencia = value;
				NotifyPropertyChanged(nameof(DataReferencia));
			}
		}

		[Column]
		public string Historico
		{
			get => mHistorico;
			set
			{
				// A string compared through object.Equals is compared ordinally and
				// case-sensitively, and null against null returns early.
				if (Equals(mHistorico, value)) return;
				mHistorico = value;
				NotifyPropertyChanged(nameof(Historico));
			}
		}

		[Column]
		public int IdEmpresa
		{
			get => mIdEmpresa;
			set
			{
				if (Equals(mIdEmpresa, value)) return;
				mIdEmpresa = value;
				NotifyPropertyChanged(nameof(IdEmpresa));
			}
		}

		[Column]
		public string NumeroDocumento
		{
			get => mNumeroDocumento;
			set
			{
				if (Equals(mNumeroDocumento, value)) return;
				mNumeroDocumento = value;
				NotifyPropertyChanged(nameof(NumeroDocumento));
			}
		}

		[Column]
		public decimal Valor
		{
			get => mValor;
			set
			{
				// Decimal equality ignores scale, so replacing 10.5m with 10.50m is not a change
				// and raises nothing.
				if (Equals(mValor, value)) return;
				mValor = value;
				NotifyPropertyChanged(nameof(Valor));
			}
		}

		private int mId;
		private byte[] mTimeStamp;
		private int mIdOrigem;
		private DateTime mDataReferencia;
		private string mHistorico;
		private int mIdEmpresa;
		private string mNumeroDocumento;
		private decimal mValor;
	}
}
