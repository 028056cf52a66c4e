/*
 * Maps a Contabilista row for LINQ to SQL, with name, CNPJ and CPF kept as strings exactly as
 * given; the entity neither formats nor validates them. Setters compare with the stored field
 * first and call NotifyPropertyChanged only when the value differs.
 */
using System;
using System.Data.Linq.Mapping;
using Domain.entity;

namespace DataAccess.Entity
{
	/// <summary>
	/// Maps one row of Contabilista, an accountant responsible for the companies, named in the NF-e it may download.
	/// </summary>
	[Table(Name = "Contabilista")]
	public class ContabilistaEntity : BasicEntity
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
		/// IsVersion marks the row-version column that LINQ to SQL checks on update and delete for
		/// optimistic concurrency.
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
		/// Backing fields sit after the properties; their position does not affect mapping, since
		/// only the attributed properties are columns.
		/// </summary>
		private int mId;
		private byte[] mTimeStamp;
		private string mNome;
		private string mCnpj;
		private string mCpf;
	}
}
