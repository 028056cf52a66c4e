/*
 * Maps a CustoVariavelDeLavoura row for LINQ to SQL: one cell identified by version, field and
 * accounting account, with an optional stock item and an optional service, plus its coefficients,
 * prices and costs. The class stores each figure as given and derives nothing.
 * CustoPorUnidadeDeArea and CustoVariavelTotal are persisted values, not formulas over
 * CoeficienteDeUso, NumeroDeAplicacoes and PrecoDeCompra. Every setter skips an equal value and
 * otherwise stores it and calls NotifyPropertyChanged.
 */
using System;
using System.Data.Linq.Mapping;
using Domain.entity;

namespace DataAccess.Entity
{
	/// <summary>
	/// Maps one row of CustoVariavelDeLavoura: One cell of the variable-cost sheet (version, field, account, input).
	/// </summary>
	[Table(Name = "CustoVariavelDeLavoura")]
	public class CustoVariavelDeLavouraEntity : BasicEntity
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
		/// IdVersao, IdLavoura and IdContaContabil are required ints and default to 0 on a new
		/// instance.
		/// </summary>
		[Column]
		public int IdVersao
		{
			get => mIdVersao;
			set
			{
				if (mIdVersao == value) return;
				mIdVersao = value;
				NotifyPropertyChanged(nameof(IdVersao));
			}
		}

		[Column]
		public int IdLavoura
		{
			get => mIdLavoura;
			set
			{
				if (mIdLavoura == value) return;
				mIdLavoura = value;
				NotifyPropertyChanged(nameof(IdLavoura));
			}
		}

		[Column]
		public int IdContaContabil
		{
			get => mIdContaContabil;
			set
			{
				if (mIdContaContabil == value) return;
				mIdContaContabil = value;
				NotifyPropertyChanged(nameof(IdContaContabil));
			}
		}

		/// <summary>
		/// IdItemDeEstoque and IdServico are both nullable and independent, so this class accepts
		/// both set, both null, or one of each.
		/// </summary>
		[Column]
		public int? IdItemDeEstoque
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
		public int? IdServico
		{
			get => mIdServico;
			set
			{
				if (mIdServico == value) return;
				mIdServico = value;
				NotifyPropertyChanged(nameof(IdServico));
			}
		}

		[Column]
		public decimal CoeficienteDeUso
		{
			get => mCoeficienteDeUso;
			set
			{
				if (mCoeficienteDeUso == value) return;
				mCoeficienteDeUso = value;
				NotifyPropertyChanged(nameof(CoeficienteDeUso));
			}
		}

		/// <summary>
		/// NumeroDeAplicacoes is an int while CoeficienteDeUso is a decimal, so only the
		/// coefficient can hold a fraction such as 0.75.
		/// </summary>
		[Column]
		public int NumeroDeAplicacoes
		{
			get => mNumeroDeAplicacoes;
			set
			{
				if (mNumeroDeAplicacoes == value) return;
				mNumeroDeAplicacoes = value;
				NotifyPropertyChanged(nameof(NumeroDeAplicacoes));
			}
		}

		[Column]
		public decimal PrecoDeCompra
		{
			get => mPrecoDeCompra;
			set
			{
				if (mPrecoDeCompra == value) return;
				mPrecoDeCompra = value;
				NotifyPropertyChanged(nameof(PrecoDeCompra));
			}
		}

		[Column]
		public decimal CustoPorUnidadeDeArea
		{
			get => mCustoPorUnidadeDeArea;
			set
			{
				if (mCustoPorUnidadeDeArea == value) return;
				mCustoPorUnidadeDeArea = value;
				NotifyPropertyChanged(nameof(CustoPorUnidadeDeArea));
			}
		}

		/// <summary>
		/// Stored as set: after PrecoDeCompra changes, CustoVariavelTotal keeps its previous value
		/// until a caller assigns a new one.
		/// </summary>
		[Column]
		public decimal CustoVariavelTotal
		{
			get => mCustoVariavelTotal;
			set
			{
				if (mCustoVariavelTotal == value) return;
				mCustoVariavelTotal = value;
				NotifyPropertyChanged(nameof(CustoVariavelTotal));
			}
		}

		/// <summary>
		/// AreaInformada is decimal?, where null and 0 are distinct, so moving between them
		/// notifies.
		/// </summary>
		[Column]
		public decimal? AreaInformada
		{
			get => mAreaInformada;
			set
			{
				if (mAreaInformada == value) return;
				mAreaInformada = value;
				NotifyPropertyChanged(nameof(AreaInformada));
			}
		}

		private int mId;
		private byte[] mTimeStamp;
		private int mIdVersao;
		private int mIdLavoura;
		private int mIdContaContabil;
		private int? mIdItemDeEstoque;
		private int? mIdServico;
		private decimal mCoeficienteDeUso;
		private int mNumeroDeAplicacoes;
		private decimal mPrecoDeCompra;
		private decimal mCustoPorUnidadeDeArea;
		private decimal mCustoVariavelTotal;
		private decimal? mAreaInformada;
	}
}
