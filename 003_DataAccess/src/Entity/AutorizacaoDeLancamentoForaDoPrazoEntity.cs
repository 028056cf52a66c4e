/*
 * Maps late-posting authorizations for LINQ to SQL. Every mapped property notifies through
 * BasicEntity only when its value changes, and the DataContext fills Id after insert and keeps
 * TimeStamp as the row version.
 */
using System;
using System.Data.Linq.Mapping;
using Domain.entity;

namespace DataAccess.Entity
{
	/// <summary>
	/// Maps one row of AutorizacaoDeLancamentoForaDoPrazo: lets a user post accounting entries
	/// dated from DataInicial to DataFinal after the deadline.
	/// </summary>
	[Table(Name = "AutorizacaoDeLancamentoForaDoPrazo")]
	public class AutorizacaoDeLancamentoForaDoPrazoEntity : BasicEntity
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
		public int IdUsuario
		{
			get => mIdUsuario;
			set
			{
				if (mIdUsuario == value) return;
				mIdUsuario = value;
				NotifyPropertyChanged(nameof(IdUsuario));
			}
		}

		/// <summary>
		/// DateTime == compares ticks and ignores Kind. No setter here checks that DataInicial
		/// stays at or before DataFinal.
		/// </summary>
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

		/// <summary>
		/// A DataFinal with a time of day other than midnight is stored as given; nothing here
		/// truncates it to the date.
		/// </summary>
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

		private int mId;
		private byte[] mTimeStamp;
		private int mIdUsuario;
		private DateTime mDataInicial;
		private DateTime mDataFinal;
	}
}
