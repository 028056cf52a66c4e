/*
 * LINQ to SQL mapping of one address owned by a client or supplier through IdClienteFornecedor. It
 * carries the state and municipal registrations, street data, optional municipality and country
 * keys, phone and NF-e e-mail. Every property follows one pattern: compare with the stored field,
 * return early when equal, otherwise store and raise PropertyChanged. Id is assigned by the
 * database on insert, and TimeStamp drives the concurrency check on update.
 */
using System;
using System.Data.Linq.Mapping;
using Domain.entity;

namespace DataAccess.Entity
{
	/// <summary>
	/// Maps one row of EnderecoDeClienteFornecedor, the address a client or supplier is known by on a note (recipient or
	/// delivery place): state registration, street, municipality, country, phone and the e-mail the NF-e goes to.
	/// </summary>
	[Table(Name = "EnderecoDeClienteFornecedor")]
	public class EnderecoDeClienteFornecedorEntity : BasicEntity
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

		/// <summary>
		/// This is a non-nullable owner key, so a new instance reads 0 until it is assigned.
		/// </summary>
		[Column]
		public int IdClienteFornecedor
		{
			get => mIdClienteFornecedor;
			set
			{
				if (mIdClienteFornecedor == value) return;
				mIdClienteFornecedor = value;
				NotifyPropertyChanged(nameof(IdClienteFornecedor));
			}
		}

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

		/// <summary>
		/// The number is kept as a string, so non-numeric house numbers are stored as given and
		/// compared ordinally.
		/// </summary>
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
		/// Nullable.Equals treats two nulls as equal, so clearing an already empty municipality
		/// raises nothing, while null against any Id raises PropertyChanged. Municipality and
		/// country are both optional here, unlike IdMunicipio on the company address.
		/// </summary>
		[Column]
		public int? IdMunicipio
		{
			get => mIdMunicipio;
			set
			{
				if (Nullable.Equals(mIdMunicipio, value)) return;
				mIdMunicipio = value;
				NotifyPropertyChanged(nameof(IdMunicipio));
			}
		}

		[Column]
		public int? IdPais
		{
			get => mIdPais;
			set
			{
				if (Nullable.Equals(mIdPais, value)) return;
				mIdPais = value;
				NotifyPropertyChanged(nameof(IdPais));
			}
		}

		[Column]
		public string Telefone
		{
			get => mTelefone;
			set
			{
				if (String.Equals(mTelefone, value, StringComparison.Ordinal)) return;
				mTelefone = value;
				NotifyPropertyChanged(nameof(Telefone));
			}
		}

		/// <summary>
		/// The comparison is ordinal, so changing only the letter case of the address counts as a
		/// change and raises PropertyChanged.
		/// </summary>
		[Column]
		public string EmailNFe
		{
			get => mEmailNFe;
			set
			{
				if (String.Equals(mEmailNFe, value, StringComparison.Ordinal)) return;
				mEmailNFe = value;
				NotifyPropertyChanged(nameof(EmailNFe));
			}
		}

		/// <summary>
		/// The ordinal comparison treats null and an empty string as different values, so switching
		/// between them raises PropertyChanged.
		/// </summary>
		[Column]
		public string InscricaoMunicipal
		{
			get => mInscricaoMunicipal;
			set
			{
				if (String.Equals(mInscricaoMunicipal, value, StringComparison.Ordinal)) return;
				mInscricaoMunicipal = value;
				NotifyPropertyChanged(nameof(InscricaoMunicipal));
			}
		}

		private int mId;
		private byte[] mTimeStamp;
		private int mIdClienteFornecedor;
		private string mInscricaoEstadual;
		private string mLogradouro;
		private string mNumero;
		private string mComplemento;
		private string mBairro;
		private string mCep;
		private int? mIdMunicipio;
		private int? mIdPais;
		private string mTelefone;
		private string mEmailNFe;
		private string mInscricaoMunicipal;
	}
}
