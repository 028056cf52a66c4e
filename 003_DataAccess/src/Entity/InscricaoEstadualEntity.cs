using System;
using System.Data.Linq.Mapping;
using Domain.entity;

namespace DataAccess.Entity
{
	/// <summary>
	/// Maps one row of InscricaoEstadual, a state tax registration of a company; NF-e are issued
	/// only under a registration with IsEmissaoDeNFeHabilitada.
	/// </summary>
	[Table(Name = "InscricaoEstadual")]
	public class InscricaoEstadualEntity : BasicEntity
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

		[Column]
		public string Numero
		{
			get => mNumero;
			set
			{
				if (String.Equals(mNumero, value, StringComparison.Ordinal)) return;
				mNumero = value;
				NotifyPropertyChanged(nameof(Numero));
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

		[Column]
		public bool IsEmissaoDeNFeHabilitada
		{
			get => mIsEmissaoDeNFeHabilitada;
			set
			{
				if (mIsEmissaoDeNFeHabilitada == value) return;
				mIsEmissaoDeNFeHabilitada = value;
				NotifyPropertyChanged(nameof(IsEmissaoDeNFeHabilitada));
			}
		}

		/// <summary>
		/// The NF-e numbers of this registration are given by the system, not typed in.
		/// </summary>
		[Column]
		public bool IsNumeracaoAutomatica
		{
			get => mIsNumeracaoAutomatica;
			set
			{
				if (mIsNumeracaoAutomatica == value) return;
				mIsNumeracaoAutomatica = value;
				NotifyPropertyChanged(nameof(IsNumeracaoAutomatica));
			}
		}

		private int mId;
		private byte[] mTimeStamp;
		private int mIdEmpresa;
		private string mNome;
		private string mNumero;
		private bool mAtiva;
		private bool mIsEmissaoDeNFeHabilitada;
		private bool mIsNumeracaoAutomatica;
	}
}
