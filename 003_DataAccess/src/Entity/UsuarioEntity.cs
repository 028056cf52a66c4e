using System;
using System.Data.Linq.Mapping;
using Domain.entity;

namespace DataAccess.Entity
{
	/// <summary>
	/// Maps the columns of Usuario that the readers and the login use (the table is in the base
	/// schema).
	/// </summary>
	[Table(Name = "Usuario")]
	public class UsuarioEntity : BasicEntity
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

		[Column]
		public string Senha
		{
			get => mSenha;
			set
			{
				if (String.Equals(mSenha, value, StringComparison.Ordinal)) return;
				mSenha = value;
				NotifyPropertyChanged(nameof(Senha));
			}
		}

		[Column]
		public int IdPerfil
		{
			get => mIdPerfil;
			set
			{
				if (mIdPerfil == value) return;
				mIdPerfil = value;
				NotifyPropertyChanged(nameof(IdPerfil));
			}
		}

		/// <summary>
		/// The highest value the user may approve (purchases, stock adjustments); null for none.
		/// </summary>
		[Column]
		public decimal? ValorAlcadaCompras { get; set; }

		/// <summary>
		/// Where the approval requests addressed to the user are sent.
		/// </summary>
		[Column]
		public string Email { get; set; }

		private int mId;
		private byte[] mTimeStamp;
		private string mNome;
		private bool mAtivo;
		private string mSenha;
		private int mIdPerfil;
	}
}
