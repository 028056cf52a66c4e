/*
 * Maps a farm row with its company, business unit, name, state registration and active flag. Every
 * setter stores the value and raises PropertyChanged only when it differs from the current one.
 */
using System;
using System.Data.Linq.Mapping;

namespace Domain.entity
{
	/// <summary>
	/// Legacy mapping of the Fazenda table (farms), read by the older readers and screens.
	/// Ativa is stored as an integer: 1 marks an active farm.
	/// </summary>
	[Table(Name = "Fazenda")]
	public class Fazenda : BasicEntity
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
		/// IdUnidadeDeNegocio is a plain int, so a farm with no business unit set holds 0 rather
		/// than null.
		/// </summary>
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

		/// <summary>
		/// The setter accepts any integer; nothing here limits Ativa to 0 and 1.
		/// </summary>
		[Column]
		public int Ativa
		{
			get => mAtiva;
			set
			{
				if (mAtiva == value) return;
				mAtiva = value;
				NotifyPropertyChanged(nameof(Ativa));
			}
		}

		/// <summary>
		/// InscricaoEstadual is compared ordinally, so changing only its letter case or adding a
		/// space counts as a change. Null and an empty string are different values.
		/// </summary>
		[Column]
		public string InscricaoEstadual
		{
			get => mInscricaoEstadual;
			set
			{
				if (String.Equals(mInscricaoEstadual, value, StringComparison.Ordinal)) return;
				mInscricaoEstadual = value;
				NotifyPropertyChanged(nameof(InscricaoEstadual));
			}
		}

		private int mId;
		private byte[] mTimeStamp;
		private int mIdEmpresa;
		private string mNome;
		private int mIdUnidadeDeNegocio;
		private int mAtiva;
		private string mInscricaoEstadual;
	}
}
