/*
 * Maps a service row of a contract: the contract id, a description, how the service is paid for,
 * and an active flag. Setters return early on an equal value, using an ordinal comparison for
 * strings, and otherwise store the value and raise NotifyPropertyChanged.
 */
using System;
using System.Data.Linq.Mapping;
using Domain.entity;

namespace DataAccess.Entity
{
	/// <summary>
	/// Maps one row of ItemDeContratoDeServicos, a service of a contract and how it is paid for
	/// (FormaDeRemuneracao). Ativo is kept as a smallint.
	/// </summary>
	[Table(Name = "ItemDeContratoDeServicos")]
	public class ItemDeContratoDeServicosEntity : BasicEntity
	{
		/// <summary>
		/// The database fills this key on insert, and LINQ to SQL writes it back after submit.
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
		/// This points to the parent contract. As a non-nullable int, it ties every item to exactly
		/// one contract.
		/// </summary>
		[Column]
		public int IdContrato
		{
			get => mIdContrato;
			set
			{
				if (mIdContrato == value) return;
				mIdContrato = value;
				NotifyPropertyChanged(nameof(IdContrato));
			}
		}

		[Column]
		public string Descricao
		{
			get => mDescricao;
			set
			{
				if (String.Equals(mDescricao, value, StringComparison.Ordinal)) return;
				mDescricao = value;
				NotifyPropertyChanged(nameof(Descricao));
			}
		}

		[Column]
		public string FormaDeRemuneracao
		{
			get => mFormaDeRemuneracao;
			set
			{
				if (String.Equals(mFormaDeRemuneracao, value, StringComparison.Ordinal)) return;
				mFormaDeRemuneracao = value;
				NotifyPropertyChanged(nameof(FormaDeRemuneracao));
			}
		}

		/// <summary>
		/// Callers see a bool, while DbType tells LINQ to SQL the column is smallint. Reads and
		/// writes of Ativo therefore convert between the two rather than using a bit column.
		/// </summary>
		[Column(DbType = "smallint")]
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
		private int mIdContrato;
		private string mDescricao;
		private string mFormaDeRemuneracao;
		private bool mAtivo;
	}
}
