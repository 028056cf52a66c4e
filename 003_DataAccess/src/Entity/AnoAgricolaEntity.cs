using System;
using System.Data.Linq.Mapping;
using Domain.entity;

namespace DataAccess.Entity
{
	/// <summary>
	/// Maps one row of AnoAgricola: an agricultural year, the period from DataInicial to DataFinal
	/// (twelve months from the month of the MES_INICIAL_DO_ANO_AGRICOLA parameter), shown as
	/// AnoFormatado, for example 2023/2024.
	/// </summary>
	[Table(Name = "AnoAgricola")]
	public class AnoAgricolaEntity : BasicEntity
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
		public string AnoFormatado
		{
			get => mAnoFormatado;
			set
			{
				if (String.Equals(mAnoFormatado, value, StringComparison.Ordinal)) return;
				mAnoFormatado = value;
				NotifyPropertyChanged(nameof(AnoFormatado));
			}
		}

		[Column]
		public DateTime DataInicial
		{
			get => mDataInicial;
			set
			{
				if (mDataInicial == value) return;
				mDataInicial = value;
				NotifyPropertyChanged(nameof(DataInicial));
			}
		}

		[Column]
		public DateTime DataFinal
		{
			get => mDataFinal;
			set
			{
				if (mDataFinal == value) return;
				mDataFinal = value;
				NotifyPropertyChanged(nameof(DataFinal));
			}
		}

		#region IMembers

		int mId;
		byte[] mTimeStamp;
		string mAnoFormatado;
		DateTime mDataInicial;
		DateTime mDataFinal;

		#endregion
	}
}
