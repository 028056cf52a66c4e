/*
 * Holds one stock item of a storage contract as a LINQ to SQL row. IdContrato and IdItemDeEstoque
 * are required ints; the reception cost table id, storage rate and technical-loss percentage are
 * nullable; and the two charging-method fields are free strings. Every setter compares the new
 * value with its backing field and calls the inherited NotifyPropertyChanged only on a change. Id
 * is generated by the database on insert, and TimeStamp is the version column checked on update
 * and delete.
 */
using System;
using System.Data.Linq.Mapping;
using Domain.entity;

namespace DataAccess.Entity
{
	/// <summary>
	/// Maps one row of ProdutoDeContratoDeArmazenagem: a stock item of a storage contract with the
	/// quantity contracted and the parameters of its reception and storage costs.
	/// </summary>
	[Table(Name = "ProdutoDeContratoDeArmazenagem")]
	public class ProdutoDeContratoDeArmazenagemEntity : BasicEntity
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
		public int IdItemDeEstoque
		{
			get => mIdItemDeEstoque;
			set
			{
				if (mIdItemDeEstoque == value) return;
				mIdItemDeEstoque = value;
				NotifyPropertyChanged(nameof(IdItemDeEstoque));
			}
		}

		[Column]
		public int? IdTabelaDeCustosDeRecepcao
		{
			get => mIdTabelaDeCustosDeRecepcao;
			set
			{
				// Lifted int? equality skips null to null, while null to a table id counts as a
				// change.
				if (mIdTabelaDeCustosDeRecepcao == value) return;
				mIdTabelaDeCustosDeRecepcao = value;
				NotifyPropertyChanged(nameof(IdTabelaDeCustosDeRecepcao));
			}
		}

		[Column]
		public decimal QuantidadeContratada
		{
			get => mQuantidadeContratada;
			set
			{
				// Decimal equality ignores scale, so 500.0 over 500.00 returns early.
				if (mQuantidadeContratada == value) return;
				mQuantidadeContratada = value;
				NotifyPropertyChanged(nameof(QuantidadeContratada));
			}
		}

		[Column]
		public string FormaDeCobrancaDosCustosDeRecepcao
		{
			get => mFormaDeCobrancaDosCustosDeRecepcao;
			set
			{
				// The check is ordinal and case-sensitive, and null and an empty string are
				// different values here.
				if (String.Equals(mFormaDeCobrancaDosCustosDeRecepcao, value, StringComparison.Ordinal)) return;
				mFormaDeCobrancaDosCustosDeRecepcao = value;
				NotifyPropertyChanged(nameof(FormaDeCobrancaDosCustosDeRecepcao));
			}
		}

		[Column]
		public string FormaDeCobrancaDosCustosDeArmazenagem
		{
			get => mFormaDeCobrancaDosCustosDeArmazenagem;
			set
			{
				if (String.Equals(mFormaDeCobrancaDosCustosDeArmazenagem, value, StringComparison.Ordinal)) return;
				mFormaDeCobrancaDosCustosDeArmazenagem = value;
				NotifyPropertyChanged(nameof(FormaDeCobrancaDosCustosDeArmazenagem));
			}
		}

		[Column]
		public decimal? TaxaDeArmazenagem
		{
			get => mTaxaDeArmazenagem;
			set
			{
				// Lifted comparison treats null and 0 as different, so assigning either one over
				// the other notifies.
				if (mTaxaDeArmazenagem == value) return;
				mTaxaDeArmazenagem = value;
				NotifyPropertyChanged(nameof(TaxaDeArmazenagem));
			}
		}

		[Column]
		public decimal? PercentagemDeQuebraTecnica
		{
			get => mPercentagemDeQuebraTecnica;
			set
			{
				// No range is enforced here; the percentage is stored as given, and null differs
				// from 0.
				if (mPercentagemDeQuebraTecnica == value) return;
				mPercentagemDeQuebraTecnica = value;
				NotifyPropertyChanged(nameof(PercentagemDeQuebraTecnica));
			}
		}

		#region IMembers

		/// <summary>
		/// Fields with no access modifier default to private.
		/// </summary>
		int mId;
		byte[] mTimeStamp;
		int mIdContrato;
		int mIdItemDeEstoque;
		int? mIdTabelaDeCustosDeRecepcao;
		decimal mQuantidadeContratada;
		string mFormaDeCobrancaDosCustosDeRecepcao;
		string mFormaDeCobrancaDosCustosDeArmazenagem;
		decimal? mTaxaDeArmazenagem;
		decimal? mPercentagemDeQuebraTecnica;

		#endregion
	}
}
