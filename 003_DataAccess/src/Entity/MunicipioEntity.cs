/*
 * Maps a municipality row to a LINQ to SQL entity. Each property setter returns early when the new
 * value equals the stored one. Otherwise it stores the value and calls NotifyPropertyChanged with
 * the property's name. Id and TimeStamp override members of BasicEntity, and the database fills
 * both.
 */
using System;
using System.Data.Linq.Mapping;
using Domain.entity;

namespace DataAccess.Entity
{
	/// <summary>
	/// Maps one row of Municipio, a municipality of a federative unit (IdEstado).
	/// </summary>
	[Table(Name = "Municipio")]
	public class MunicipioEntity : BasicEntity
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
				// Equals on two byte arrays compares references, not contents, so assigning a
				// different array holding the same bytes still counts as a change and notifies.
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
				// The ordinal comparison is case-sensitive: "abc" to "ABC" notifies, null to null
				// returns early, and null to an empty string notifies.
				if (String.Equals(mNome, value, StringComparison.Ordinal)) return;
				mNome = value;
				NotifyPropertyChanged(nameof(Nome));
			}
		}

		[Column]
		public int IdEstado
		{
			get => mIdEstado;
			set
			{
				if (mIdEstado == value) return;
				mIdEstado = value;
				NotifyPropertyChanged(nameof(IdEstado));
			}
		}

		[Column]
		public string CodigoIBGE
		{
			get => mCodigoIBGE;
			set
			{
				if (String.Equals(mCodigoIBGE, value, StringComparison.Ordinal)) return;
				mCodigoIBGE = value;
				NotifyPropertyChanged(nameof(CodigoIBGE));
			}
		}

		[Column]
		public string DescricaoNFSe
		{
			get => mDescricaoNFSe;
			set
			{
				if (String.Equals(mDescricaoNFSe, value, StringComparison.Ordinal)) return;
				mDescricaoNFSe = value;
				NotifyPropertyChanged(nameof(DescricaoNFSe));
			}
		}

		private int mId;
		private byte[] mTimeStamp;
		private string mCodigoIBGE;
		private string mNome;
		private int mIdEstado;
		private string mDescricaoNFSe;
	}
}
