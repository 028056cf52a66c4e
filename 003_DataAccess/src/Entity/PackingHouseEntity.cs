/*
 * Maps one PackingHouse row to LINQ to SQL: a named and abbreviated packing house tied to an
 * IdEmpresa and an IdUnidadeDeNegocio, with optional cost centre, state registration and storage
 * links and an Ativa flag. Every setter compares the new value with its backing field and calls
 * NotifyPropertyChanged with the property name only when they differ.
 */
using System;
using System.Data.Linq.Mapping;
using Domain.entity;

namespace DataAccess.Entity
{
	/// <summary>
	/// Maps one row of PackingHouse.
	/// </summary>
	[Table(Name = "PackingHouse")]
	public class PackingHouseEntity : BasicEntity
	{
		/// <summary>
		/// The database generates Id on insert, so the property holds zero until then.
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
		/// This is the row-version column for LINQ to SQL's optimistic concurrency checks. The
		/// arrays are compared by reference, not by their content.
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
		public string Sigla
		{
			get => mSigla;
			set
			{
				if (String.Equals(mSigla, value, StringComparison.Ordinal)) return;
				mSigla = value;
				NotifyPropertyChanged(nameof(Sigla));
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
		public int IdUnidadeDeNegocio
		{
			get => mIdUnidadeDeNegocio;
			set
			{
				if (mIdUnidadeDeNegocio == value) return;
				mIdUnidadeDeNegocio = value;
				NotifyPropertyChanged(nameof(IdUnidadeDeNegocio));
			}
		}

		[Column]
		public int? IdCentroDeCustos
		{
			get => mIdCentroDeCustos;
			set
			{
				// The nullable int is boxed for Equals: two nulls compare equal, and a null
				// against any number is a change.
				if (Equals(mIdCentroDeCustos, value)) return;
				mIdCentroDeCustos = value;
				NotifyPropertyChanged(nameof(IdCentroDeCustos));
			}
		}

		[Column]
		public bool Ativa
		{
			get => mAtiva;
			set
			{
				// A new entity starts with Ativa false, the bool default, until it is set or
				// loaded.
				if (mAtiva == value) return;
				mAtiva = value;
				NotifyPropertyChanged(nameof(Ativa));
			}
		}

		[Column]
		public string InscricaoEstadual
		{
			get => mInscricaoEstadual;
			set
			{
				// InscricaoEstadual holds the registration as text, beside the optional
				// IdInscricaoEstadual below. The two setters are independent, so neither one
				// updates the other.
				if (String.Equals(mInscricaoEstadual, value, StringComparison.Ordinal)) return;
				mInscricaoEstadual = value;
				NotifyPropertyChanged(nameof(InscricaoEstadual));
			}
		}

		[Column]
		public int? IdInscricaoEstadual
		{
			get => mIdInscricaoEstadual;
			set
			{
				if (Equals(mIdInscricaoEstadual, value)) return;
				mIdInscricaoEstadual = value;
				NotifyPropertyChanged(nameof(IdInscricaoEstadual));
			}
		}

		[Column]
		public int? IdLocalDeArmazenagem
		{
			get => mIdLocalDeArmazenagem;
			set
			{
				// A null value leaves the packing house without an IdLocalDeArmazenagem. Boxed
				// Equals makes null against null no change.
				if (Equals(mIdLocalDeArmazenagem, value)) return;
				mIdLocalDeArmazenagem = value;
				NotifyPropertyChanged(nameof(IdLocalDeArmazenagem));
			}
		}

		private int mId;
		private byte[] mTimeStamp;
		private string mNome;
		private string mSigla;
		private int mIdEmpresa;
		private int mIdUnidadeDeNegocio;
		private int? mIdCentroDeCustos;
		private bool mAtiva;
		private string mInscricaoEstadual;
		private int? mIdInscricaoEstadual;
		private int? mIdLocalDeArmazenagem;
	}
}
