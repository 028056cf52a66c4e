/*
 * Maps a ClienteFornecedor row with notifying properties. Each setter skips equal values,
 * comparing strings ordinally, and otherwise stores the value and calls NotifyPropertyChanged.
 */
using System;
using System.Data.Linq.Mapping;
using Domain.entity;

namespace DataAccess.Entity
{
	/// <summary>
	/// Maps one row of ClienteFornecedor: a customer, a supplier or both (IsFornecedor), identified
	/// by CNPJ or CPF.
	/// </summary>
	[Table(Name = "ClienteFornecedor")]
	public class ClienteFornecedorEntity : BasicEntity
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
		/// This is the IsVersion column for optimistic concurrency. LINQ to SQL refreshes it after
		/// each submit, and that refresh passes through this setter.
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
		public string NomeFantasia
		{
			get => mNomeFantasia;
			set
			{
				if (String.Equals(mNomeFantasia, value, StringComparison.Ordinal)) return;
				mNomeFantasia = value;
				NotifyPropertyChanged(nameof(NomeFantasia));
			}
		}

		/// <summary>
		/// Cnpj and Cpf are separate strings with no check here that exactly one is filled. They
		/// are compared ordinally, so "12.345" and "12345" count as different values.
		/// </summary>
		[Column]
		public string Cnpj
		{
			get => mCnpj;
			set
			{
				if (String.Equals(mCnpj, value, StringComparison.Ordinal)) return;
				mCnpj = value;
				NotifyPropertyChanged(nameof(Cnpj));
			}
		}

		[Column]
		public string Cpf
		{
			get => mCpf;
			set
			{
				if (String.Equals(mCpf, value, StringComparison.Ordinal)) return;
				mCpf = value;
				NotifyPropertyChanged(nameof(Cpf));
			}
		}

		/// <summary>
		/// A single flag marks the supplier role; there is no separate customer flag in this
		/// mapping.
		/// </summary>
		[Column]
		public bool IsFornecedor
		{
			get => mIsFornecedor;
			set
			{
				if (mIsFornecedor == value) return;
				mIsFornecedor = value;
				NotifyPropertyChanged(nameof(IsFornecedor));
			}
		}

		/// <summary>
		/// Defaults to false on a new instance, so a record created without setting it starts
		/// inactive.
		/// </summary>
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

		private int mId;
		private byte[] mTimeStamp;
		private string mNome;
		private string mNomeFantasia;
		private string mCnpj;
		private string mCpf;
		private bool mIsFornecedor;
		private bool mAtivo;
	}
}
