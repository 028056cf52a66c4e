/*
 * LINQ to SQL mapping of a company address linked by IdEmpresa, with street, number, complement,
 * district, municipality and postal code. Setters write the private field and raise
 * PropertyChanged only when the value changes. Id is generated by the database, and TimeStamp is
 * the version column checked on update.
 */
using System;
using System.Data.Linq.Mapping;
using Domain.entity;

namespace DataAccess.Entity
{
	/// <summary>
	/// Maps one row of EnderecoDeEmpresa, an address of a company.
	/// </summary>
	[Table(Name = "EnderecoDeEmpresa")]
	public class EnderecoDeEmpresaEntity : BasicEntity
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
		/// The byte array is compared by reference, so a refreshed version with equal bytes still
		/// raises PropertyChanged.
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

		/// <summary>
		/// This is a required owner key; a fresh instance reads 0 until the company is set.
		/// </summary>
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

		/// <summary>
		/// The key is non-nullable here, so a company address always carries a municipality key,
		/// which reads 0 when never set; the client and supplier address allows null instead.
		/// </summary>
		[Column]
		public int IdMunicipio
		{
			get => mIdMunicipio;
			set
			{
				if (mIdMunicipio == value) return;
				mIdMunicipio = value;
				NotifyPropertyChanged(nameof(IdMunicipio));
			}
		}

		/// <summary>
		/// The postal code is kept as text, so leading zeros are preserved, and it is compared
		/// ordinally.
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

		private int mId;
		private byte[] mTimeStamp;
		private int mIdEmpresa;
		private string mLogradouro;
		private string mNumero;
		private string mComplemento;
		private string mBairro;
		private int mIdMunicipio;
		private string mCep;
	}
}
