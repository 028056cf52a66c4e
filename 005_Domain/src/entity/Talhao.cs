/*
 * Maps one Talhao row for LINQ to SQL. Each setter returns early when the value is unchanged, and
 * otherwise stores it and calls NotifyPropertyChanged. The database generates Id, and TimeStamp is
 * the concurrency version column.
 */
using System;
using System.Data.Linq.Mapping;

namespace Domain.entity
{
	/// <summary>
	/// Legacy mapping of the Talhao table (plots of a farm for one agricultural year).
	/// </summary>
	[Table(Name = "Talhao")]
	public class Talhao : BasicEntity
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
		/// Equals on byte arrays compares references, not contents.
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
		public int IdAnoAgricola
		{
			get => mIdAnoAgricola;
			set
			{
				if (mIdAnoAgricola == value) return;
				mIdAnoAgricola = value;
				NotifyPropertyChanged(nameof(IdAnoAgricola));
			}
		}

		[Column]
		public int IdFazenda
		{
			get => mIdFazenda;
			set
			{
				if (mIdFazenda == value) return;
				mIdFazenda = value;
				NotifyPropertyChanged(nameof(IdFazenda));
			}
		}

		/// <summary>
		/// The comparison is ordinal and case-sensitive, so a change in letter case alone notifies.
		/// </summary>
		[Column]
		public string Codigo
		{
			get => mCodigo;
			set
			{
				if (String.Equals(mCodigo, value, StringComparison.Ordinal)) return;
				mCodigo = value;
				NotifyPropertyChanged(nameof(Codigo));
			}
		}

		[Column]
		public string Nome
		{
			get => mNome;
			set
			{
				if (String.Equals(mNome, value, StringComparison.Ordinal)) return;
				mNome = value;
				NotifyPropertyChanged(nameof(Nome));
			}
		}

		/// <summary>
		/// Decimal comparison ignores trailing zeros, so setting 10.0m over 10m raises no
		/// notification.
		/// </summary>
		[Column]
		public decimal AreaUtil
		{
			get => mAreaUtil;
			set
			{
				if (mAreaUtil == value) return;
				mAreaUtil = value;
				NotifyPropertyChanged(nameof(AreaUtil));
			}
		}

		/// <summary>
		/// object.Equals boxes both sides, and two nulls or two equal values match. This behaves
		/// like the == used elsewhere, so null to 0 still notifies.
		/// </summary>
		[Column]
		public int? TeorDeArgila
		{
			get => mTeorDeArgila;
			set
			{
				if (Equals(mTeorDeArgila, value)) return;
				mTeorDeArgila = value;
				NotifyPropertyChanged(nameof(TeorDeArgila));
			}
		}

		private int mId;
		private byte[] mTimeStamp;
		private int mIdAnoAgricola;
		private int mIdFazenda;
		private string mCodigo;
		private string mNome;
		private decimal mAreaUtil;
		private int? mTeorDeArgila;
	}
}
