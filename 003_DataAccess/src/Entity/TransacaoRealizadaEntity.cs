/*
 * Maps one TransacaoRealizada row for LINQ to SQL, one record per logged action. It holds the
 * moment, the user by id and by name, the screen, the action, the id of the record acted on,
 * free-form parameters, and the client machine's name and IP address as text. Every setter returns
 * early on an unchanged value, so NotifyPropertyChanged fires only for real changes.
 */
using System;
using System.Data.Linq.Mapping;
using Domain.entity;

namespace DataAccess.Entity
{
	/// <summary>
	/// Maps one row of TransacaoRealizada, the audit log: who did which action on which screen
	/// and record, from which machine, and when.
	/// </summary>
	[Table(Name = "TransacaoRealizada")]
	public class TransacaoRealizadaEntity : BasicEntity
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
		public DateTime DataEHora
		{
			get => mDataEHora;
			set
			{
				// Equals boxes both DateTime values and compares their ticks while ignoring Kind,
				// so reassigning the same instant with another Kind is skipped.
				if (Equals(mDataEHora, value)) return;
				mDataEHora = value;
				NotifyPropertyChanged(nameof(DataEHora));
			}
		}

		/// <summary>
		/// IdUsuario is nullable while NomeDoUsuario is plain text, so a row can keep a user name
		/// with no user id.
		/// </summary>
		[Column]
		public int? IdUsuario
		{
			get => mIdUsuario;
			set
			{
				if (mIdUsuario == value) return;
				mIdUsuario = value;
				NotifyPropertyChanged(nameof(IdUsuario));
			}
		}

		[Column]
		public string NomeDoUsuario
		{
			get => mNomeDoUsuario;
			set
			{
				if (String.Equals(mNomeDoUsuario, value, StringComparison.Ordinal)) return;
				mNomeDoUsuario = value;
				NotifyPropertyChanged(nameof(NomeDoUsuario));
			}
		}

		[Column]
		public string Tela
		{
			get => mTela;
			set
			{
				if (String.Equals(mTela, value, StringComparison.Ordinal)) return;
				mTela = value;
				NotifyPropertyChanged(nameof(Tela));
			}
		}

		[Column]
		public string Acao
		{
			get => mAcao;
			set
			{
				if (String.Equals(mAcao, value, StringComparison.Ordinal)) return;
				mAcao = value;
				NotifyPropertyChanged(nameof(Acao));
			}
		}

		/// <summary>
		/// Non-nullable id of the record acted on; since no association is mapped, the class does
		/// not say which table it refers to.
		/// </summary>
		[Column]
		public int IdOrigem
		{
			get => mIdOrigem;
			set
			{
				if (mIdOrigem == value) return;
				mIdOrigem = value;
				NotifyPropertyChanged(nameof(IdOrigem));
			}
		}

		[Column]
		public string Parametros
		{
			get => mParametros;
			set
			{
				// Free text compared ordinally, so any difference in case or spacing counts as a
				// change.
				if (String.Equals(mParametros, value, StringComparison.Ordinal)) return;
				mParametros = value;
				NotifyPropertyChanged(nameof(Parametros));
			}
		}

		[Column]
		public string NomeDoComputadorCliente
		{
			get => mNomeDoComputadorCliente;
			set
			{
				if (String.Equals(mNomeDoComputadorCliente, value, StringComparison.Ordinal)) return;
				mNomeDoComputadorCliente = value;
				NotifyPropertyChanged(nameof(NomeDoComputadorCliente));
			}
		}

		[Column]
		public string EnderecoIpDoComputadorCliente
		{
			get => mEnderecoIpDoComputadorCliente;
			set
			{
				if (String.Equals(mEnderecoIpDoComputadorCliente, value, StringComparison.Ordinal)) return;
				mEnderecoIpDoComputadorCliente = value;
				NotifyPropertyChanged(nameof(EnderecoIpDoComputadorCliente));
			}
		}

		/// <summary>
		/// No Storage is named in the Column attributes, so LINQ to SQL goes through the
		/// properties, and loading a row runs each setter.
		/// </summary>
		private int mId;
		private byte[] mTimeStamp;
		private DateTime mDataEHora;
		private int? mIdUsuario;
		private string mNomeDoUsuario;
		private string mTela;
		private string mAcao;
		private int mIdOrigem;
		private string mParametros;
		private string mNomeDoComputadorCliente;
		private string mEnderecoIpDoComputadorCliente;
	}
}
