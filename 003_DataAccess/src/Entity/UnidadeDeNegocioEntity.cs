/*
 * Maps one UnidadeDeNegocio row for LINQ to SQL: a named business unit with an active flag and an
 * optional parent unit by id. The units form a tree through IdUnidadeMae. Setters store the value
 * and notify only when it changes.
 */
using System;
using System.Data.Linq.Mapping;
using Domain.entity;

namespace DataAccess.Entity
{
	/// <summary>
	/// Maps one row of UnidadeDeNegocio, a business unit; a unit without IdUnidadeMae is a
	/// top-level one (an investment center).
	/// </summary>
	[Table(Name = "UnidadeDeNegocio")]
	public class UnidadeDeNegocioEntity : BasicEntity
	{
		/// <summary>
		/// Identity key that the database fills in on insert.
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

		[Column]
		public int? IdUnidadeMae
		{
			get => mIdUnidadeMae;
			set
			{
				// Nullable == treats two nulls as equal and null as different from any id, so
				// making a unit top-level by clearing its parent notifies.
				if (mIdUnidadeMae == value) return;
				mIdUnidadeMae = value;
				NotifyPropertyChanged(nameof(IdUnidadeMae));
			}
		}

		[Column]
		public bool Ativa
		{
			get => mAtiva;
			set
			{
				if (mAtiva == value) return;
				mAtiva = value;
				NotifyPropertyChanged(nameof(Ativa));
			}
		}

		private int mId;
		private byte[] mTimeStamp;
		private string mNome;
		private int? mIdUnidadeMae;
		private bool mAtiva;
	}
}
