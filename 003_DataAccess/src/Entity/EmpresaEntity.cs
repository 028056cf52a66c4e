/*
 * LINQ to SQL mapping of a company row holding its names, tax registration, active flag, tax
 * regime code, phone and logo. Apart from ControlarComprasPorEmpenho, every column property stores
 * into a private field and raises PropertyChanged only when the new value differs, so change
 * listeners hear only real edits.
 */
using System;
using System.Data.Linq.Mapping;
using Domain.entity;

namespace DataAccess.Entity
{
	/// <summary>
	/// Maps one row of Empresa, a company of the group: trade name (Nome), legal name and CNPJ or
	/// CPF.
	/// </summary>
	[Table(Name = "Empresa")]
	public class EmpresaEntity : BasicEntity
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
		public string RazaoSocial
		{
			get => mRazaoSocial;
			set
			{
				if (String.Equals(mRazaoSocial, value, StringComparison.Ordinal)) return;
				mRazaoSocial = value;
				NotifyPropertyChanged(nameof(RazaoSocial));
			}
		}

		/// <summary>
		/// The registration is held as text, so any ordinal difference, including punctuation or
		/// spacing, raises a change.
		/// </summary>
		[Column]
		public string CnpjCpf
		{
			get => mCnpjCpf;
			set
			{
				if (String.Equals(mCnpjCpf, value, StringComparison.Ordinal)) return;
				mCnpjCpf = value;
				NotifyPropertyChanged(nameof(CnpjCpf));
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

		/// <summary>
		/// The CRT of the NF-e (RegimeTributarioVO), 0 while not defined.
		/// </summary>
		[Column]
		public int CodigoRegimeTributario
		{
			get => mCodigoRegimeTributario;
			set
			{
				if (mCodigoRegimeTributario == value) return;
				mCodigoRegimeTributario = value;
				NotifyPropertyChanged(nameof(CodigoRegimeTributario));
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

		[Column]
		public byte[] Logotipo
		{
			get => mLogotipo;
			set
			{
				// The logo bytes are compared by reference. Assigning the same array is ignored,
				// but a new array with identical image data raises PropertyChanged.
				if (Equals(mLogotipo, value)) return;
				mLogotipo = value;
				NotifyPropertyChanged(nameof(Logotipo));
			}
		}

		/// <summary>
		/// This is an auto-property: unlike the other columns here, assigning it raises no
		/// PropertyChanged, so code listening for changes is not told of edits to this flag.
		/// </summary>
		[Column]
		public bool ControlarComprasPorEmpenho { get; set; }

		private int mId;
		private byte[] mTimeStamp;
		private string mNome;
		private string mRazaoSocial;
		private string mCnpjCpf;
		private bool mAtiva;
		private int mCodigoRegimeTributario;
		private string mTelefone;
		private byte[] mLogotipo;
	}
}
