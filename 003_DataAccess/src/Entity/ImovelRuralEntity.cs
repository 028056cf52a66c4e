/*
 * Maps a rural property row for LINQ to SQL: its name, owning company id, active flag and registry
 * number. Every mapped setter except Matricula's returns early when the value is unchanged, and
 * otherwise stores it and raises NotifyPropertyChanged with the property's name.
 */
using System;
using System.Data.Linq.Mapping;
using Domain.entity;

namespace DataAccess.Entity
{
	/// <summary>
	/// Maps one row of ImovelRural (rural properties of the companies).
	/// </summary>
	[Table(Name = "ImovelRural")]
	public class ImovelRuralEntity : BasicEntity
	{
		/// <summary>
		/// The database generates this key on insert, and LINQ to SQL writes it back through this
		/// setter after submit.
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

		/// <summary>
		/// This row version is used for optimistic concurrency. The static Equals is a reference
		/// test for arrays, so a new array with the same bytes still notifies.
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
		public int IdEmpresa
		{
			get => mIdEmpresa;
			set
			{
				if (mIdEmpresa == value) return;
				mIdEmpresa = value;
				NotifyPropertyChanged(nameof(IdEmpresa));
			}
		}

		[Column]
		public bool Ativo
		{
			get => mAtivo;
			set
			{
				if (mAtivo == value) return;
				mAtivo = value;
				NotifyPropertyChanged(nameof(Ativo));
			}
		}

		/// <summary>
		/// The registry number of the property (financing report).
		/// </summary>
		[Column]
		public string Matricula { get; set; }

		/// <summary>
		/// These are the backing fields. Matricula has none: as an auto-property it raises no
		/// change notification.
		/// </summary>
		private int mId;
		private byte[] mTimeStamp;
		private string mNome;
		private int mIdEmpresa;
		private bool mAtivo;
	}
}
