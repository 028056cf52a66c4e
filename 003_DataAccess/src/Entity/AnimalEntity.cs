/*
 * Maps herd animal rows for LINQ to SQL. Each mapped property calls BasicEntity's
 * NotifyPropertyChanged only when its value actually changes, and each setter compares values in
 * its own way before writing the backing field.
 */
using System;
using System.Data.Linq.Mapping;
using Domain.entity;

namespace DataAccess.Entity
{
	/// <summary>
	/// Maps one row of Animal: an animal of the herd by its code, in its current lot.
	/// </summary>
	[Table(Name = "Animal")]
	public class AnimalEntity : BasicEntity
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

		/// <summary>
		/// IsVersion marks the row-version column the DataContext uses to detect concurrent
		/// updates. object.Equals compares the arrays by reference, not by content.
		/// </summary>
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
		public string Codigo
		{
			get => mCodigo;
			set
			{
				// Equals on two strings compares their characters ordinally, so only a different
				// code, including a change of case alone, raises a notification.
				if (Equals(mCodigo, value)) return;
				mCodigo = value;
				NotifyPropertyChanged(nameof(Codigo));
			}
		}

		[Column]
		public int IdLote
		{
			get => mIdLote;
			set
			{
				if (mIdLote == value) return;
				mIdLote = value;
				NotifyPropertyChanged(nameof(IdLote));
			}
		}

		[Column]
		public string Raca
		{
			get => mRaca;
			set
			{
				if (Equals(mRaca, value)) return;
				mRaca = value;
				NotifyPropertyChanged(nameof(Raca));
			}
		}

		[Column]
		public string Sexo
		{
			get => mSexo;
			set
			{
				if (Equals(mSexo, value)) return;
				mSexo = value;
				NotifyPropertyChanged(nameof(Sexo));
			}
		}

		[Column]
		public DateTime? DataDeNascimento
		{
			get => mDataDeNascimento;
			set
			{
				// The lifted == treats two nulls as equal and null as unequal to any date, so
				// clearing an empty birth date raises nothing.
				if (mDataDeNascimento == value) return;
				mDataDeNascimento = value;
				NotifyPropertyChanged(nameof(DataDeNascimento));
			}
		}

		private int mId;
		private byte[] mTimeStamp;
		private string mCodigo;
		private int mIdLote;
		private string mRaca;
		private string mSexo;
		private DateTime? mDataDeNascimento;
	}
}
