/*
 * Maps a company's state registration. The row holds its identification (name, number and active
 * flag) and its NF-e settings (emission allowed, automatic numbering, environment, mode and
 * contingency start). It also holds an address with an optional municipality id, and separate
 * automatic-numbering flags for MDF-e and CT-e. Each setter first compares against the stored
 * value: ordinal for strings, value equality for the nullables and reference equality for the byte
 * array. It raises NotifyPropertyChanged only when the value really changes. String settings such
 * as AmbienteNFe and ModoNFe are stored exactly as given.
 */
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
		/// <summary>
		/// The database generates this key, and LINQ to SQL fills it in after insert.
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
		/// LINQ to SQL checks this version column on update to detect concurrent edits of the same
		/// registration.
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
				// The comparison is ordinal, so "123.456" and "123456" differ: reformatting the
				// number notifies even when the digits are the same.
				if (String.Equals(mNumero, value, StringComparison.Ordinal)) return;
				mNumero = value;
				NotifyPropertyChanged(nameof(Numero));
			}
		}

		/// <summary>
		/// Ativa and IsEmissaoDeNFeHabilitada are independent columns; this class does not make
		/// either one depend on the other.
		/// </summary>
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

		/// <summary>
		/// "Produção" or "Homologação": the SEFAZ environment the NF-e of this registration go to.
		/// </summary>
		[Column]
		public string AmbienteNFe
		{
			get => mAmbienteNFe;
			set
			{
				if (String.Equals(mAmbienteNFe, value, StringComparison.Ordinal)) return;
				mAmbienteNFe = value;
				NotifyPropertyChanged(nameof(AmbienteNFe));
			}
		}

		/// <summary>
		/// "Normal", or a contingency mode.
		/// </summary>
		[Column]
		public string ModoNFe
		{
			get => mModoNFe;
			set
			{
				if (String.Equals(mModoNFe, value, StringComparison.Ordinal)) return;
				mModoNFe = value;
				NotifyPropertyChanged(nameof(ModoNFe));
			}
		}

		/// <summary>
		/// This is null when no contingency time is stored. Equals boxes both nullables and
		/// compares their values, so assigning the same instant again, or null over null, raises no
		/// notification.
		/// </summary>
		[Column]
		public DateTime? DataEHoraContingencia
		{
			get => mDataEHoraContingencia;
			set
			{
				if (Equals(mDataEHoraContingencia, value)) return;
				mDataEHoraContingencia = value;
				NotifyPropertyChanged(nameof(DataEHoraContingencia));
			}
		}

		[Column]
		public string Logradouro
		{
			get => mLogradouro;
			set
			{
				if (String.Equals(mLogradouro, value, StringComparison.Ordinal)) return;
				mLogradouro = value;
				NotifyPropertyChanged(nameof(Logradouro));
			}
		}

		[Column]
		public string NumeroDoEndereco
		{
			get => mNumeroDoEndereco;
			set
			{
				if (String.Equals(mNumeroDoEndereco, value, StringComparison.Ordinal)) return;
				mNumeroDoEndereco = value;
				NotifyPropertyChanged(nameof(NumeroDoEndereco));
			}
		}

		[Column]
		public string Complemento
		{
			get => mComplemento;
			set
			{
				if (String.Equals(mComplemento, value, StringComparison.Ordinal)) return;
				mComplemento = value;
				NotifyPropertyChanged(nameof(Complemento));
			}
		}

		[Column]
		public string Bairro
		{
			get => mBairro;
			set
			{
				if (String.Equals(mBairro, value, StringComparison.Ordinal)) return;
				mBairro = value;
				NotifyPropertyChanged(nameof(Bairro));
			}
		}

		/// <summary>
		/// The CEP is kept as text, so leading zeros survive as typed.
		/// </summary>
		[Column]
		public string Cep
		{
			get => mCep;
			set
			{
				if (String.Equals(mCep, value, StringComparison.Ordinal)) return;
				mCep = value;
				NotifyPropertyChanged(nameof(Cep));
			}
		}

		/// <summary>
		/// This is nullable, so an address may lack a municipality. Null and 0 are unequal here, so
		/// moving from null to 0 notifies.
		/// </summary>
		[Column]
		public int? IdMunicipio
		{
			get => mIdMunicipio;
			set
			{
				if (Equals(mIdMunicipio, value)) return;
				mIdMunicipio = value;
				NotifyPropertyChanged(nameof(IdMunicipio));
			}
		}

		/// <summary>
		/// These flags are separate from IsNumeracaoAutomatica, so NF-e, MDF-e and CT-e numbering
		/// can each be automatic or manual on its own.
		/// </summary>
		[Column]
		public bool IsNumeracaoAutomaticaMDFe
		{
			get => mIsNumeracaoAutomaticaMDFe;
			set
			{
				if (mIsNumeracaoAutomaticaMDFe == value) return;
				mIsNumeracaoAutomaticaMDFe = value;
				NotifyPropertyChanged(nameof(IsNumeracaoAutomaticaMDFe));
			}
		}

		[Column]
		public bool IsNumeracaoAutomaticaCTe
		{
			get => mIsNumeracaoAutomaticaCTe;
			set
			{
				if (mIsNumeracaoAutomaticaCTe == value) return;
				mIsNumeracaoAutomaticaCTe = value;
				NotifyPropertyChanged(nameof(IsNumeracaoAutomaticaCTe));
			}
		}

		/// <summary>
		/// These are the backing fields; within this class each one is written only by its
		/// property's setter.
		/// </summary>
		private int mId;
		private byte[] mTimeStamp;
		private int mIdEmpresa;
		private string mNome;
		private string mNumero;
		private bool mAtiva;
		private bool mIsEmissaoDeNFeHabilitada;
		private bool mIsNumeracaoAutomatica;
		private string mAmbienteNFe;
		private string mModoNFe;
		private DateTime? mDataEHoraContingencia;
		private string mLogradouro;
		private string mNumeroDoEndereco;
		private string mComplemento;
		private string mBairro;
		private string mCep;
		private int? mIdMunicipio;
		private bool mIsNumeracaoAutomaticaMDFe;
		private bool mIsNumeracaoAutomaticaCTe;
	}
}
