/*
 * Maps one phase of a crop's cycle, linked to its crop by IdCultura and placed by Sequencia. Each
 * setter raises NotifyPropertyChanged only when the value differs from the stored one.
 */
using System;
using System.Data.Linq.Mapping;
using Domain.entity;

namespace DataAccess.Entity
{
	/// <summary>
	/// Maps one row of FaseDeCultura: Phases of a crop's cycle (FaseDeCultura).
	/// </summary>
	[Table(Name = "FaseDeCultura")]
	public class FaseDeCulturaEntity : BasicEntity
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
		public int IdCultura
		{
			get => mIdCultura;
			set
			{
				if (mIdCultura == value) return;
				mIdCultura = value;
				NotifyPropertyChanged(nameof(IdCultura));
			}
		}

		/// <summary>
		/// No uniqueness or range is checked here; nothing in this class stops two phases of one
		/// crop sharing a Sequencia.
		/// </summary>
		[Column]
		public int Sequencia
		{
			get => mSequencia;
			set
			{
				if (mSequencia == value) return;
				mSequencia = value;
				NotifyPropertyChanged(nameof(Sequencia));
			}
		}

		[Column]
		public string Nome
		{
			get => mNome;
			set
			{
				// Ordinal comparison is case-sensitive: changing "abc" to "Abc" notifies, while
				// null to null returns early.
				if (String.Equals(mNome, value, StringComparison.Ordinal)) return;
				mNome = value;
				NotifyPropertyChanged(nameof(Nome));
			}
		}

		private int mId;
		private byte[] mTimeStamp;
		private int mIdCultura;
		private int mSequencia;
		private string mNome;
	}
}
