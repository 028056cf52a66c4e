/*
 * Maps a fixed-asset record for LINQ to SQL: descriptive and grouping fields (Descricao,
 * CodigoDeFrota, category, company, unit, cost center, owner, parent item), then acquisition data
 * and the depreciation settings and accounts. Each property is a column read and written through
 * its own setter, which returns early on an equal value and otherwise stores it and calls
 * NotifyPropertyChanged. Nothing in the class computes depreciation or links these values to one
 * another; they are kept exactly as set.
 */
using System;
using System.Data.Linq.Mapping;
using Domain.entity;

namespace DataAccess.Entity
{
	/// <summary>
	/// Maps one row of ItemDeImobilizado: an item of the fixed assets (a machine, vehicle, building...),
	/// with its acquisition and depreciation parameters; IdItemPai makes it a component of another item.
	/// </summary>
	[Table(Name = "ItemDeImobilizado")]
	public class ItemDeImobilizadoEntity : BasicEntity
	{
		/// <summary>
		/// The database fills Id on insert, and LINQ to SQL copies it back through this setter,
		/// since no Storage field is named on the column.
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

		[Column]
		public string Descricao
		{
			get => mDescricao;
			set
			{
				// Ordinal comparison: a change of letter case, or null to an empty string, counts
				// as a change and notifies.
				if (String.Equals(mDescricao, value, StringComparison.Ordinal)) return;
				mDescricao = value;
				NotifyPropertyChanged(nameof(Descricao));
			}
		}

		[Column]
		public string CodigoDeFrota
		{
			get => mCodigoDeFrota;
			set
			{
				if (String.Equals(mCodigoDeFrota, value, StringComparison.Ordinal)) return;
				mCodigoDeFrota = value;
				NotifyPropertyChanged(nameof(CodigoDeFrota));
			}
		}

		[Column]
		public int? IdCategoria
		{
			get => mIdCategoria;
			set
			{
				// Nullable.Equals treats two nulls as equal and null against any number as
				// different, so clearing a category that was set notifies.
				if (Nullable.Equals(mIdCategoria, value)) return;
				mIdCategoria = value;
				NotifyPropertyChanged(nameof(IdCategoria));
			}
		}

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
		public int? IdUnidadeDeNegocio
		{
			get => mIdUnidadeDeNegocio;
			set
			{
				if (Nullable.Equals(mIdUnidadeDeNegocio, value)) return;
				mIdUnidadeDeNegocio = value;
				NotifyPropertyChanged(nameof(IdUnidadeDeNegocio));
			}
		}

		[Column]
		public int? IdCentroDeCusto
		{
			get => mIdCentroDeCusto;
			set
			{
				if (Nullable.Equals(mIdCentroDeCusto, value)) return;
				mIdCentroDeCusto = value;
				NotifyPropertyChanged(nameof(IdCentroDeCusto));
			}
		}

		[Column]
		public int? IdProprietario
		{
			get => mIdProprietario;
			set
			{
				if (Nullable.Equals(mIdProprietario, value)) return;
				mIdProprietario = value;
				NotifyPropertyChanged(nameof(IdProprietario));
			}
		}

		[Column]
		public int? IdItemPai
		{
			get => mIdItemPai;
			set
			{
				if (Nullable.Equals(mIdItemPai, value)) return;
				mIdItemPai = value;
				NotifyPropertyChanged(nameof(IdItemPai));
			}
		}

		[Column]
		public bool Ativo
		{
			get => mAtivo;
			set
			{
				// A new object starts with Ativo false, the bool default, until it is set or
				// loaded.
				if (mAtivo == value) return;
				mAtivo = value;
				NotifyPropertyChanged(nameof(Ativo));
			}
		}

		[Column]
		public DateTime? DataDeAquisicao
		{
			get => mDataDeAquisicao;
			set
			{
				// DateTime equality compares ticks only, so assigning the same instant with a
				// different Kind returns early and keeps the old Kind.
				if (Nullable.Equals(mDataDeAquisicao, value)) return;
				mDataDeAquisicao = value;
				NotifyPropertyChanged(nameof(DataDeAquisicao));
			}
		}

		[Column]
		public decimal ValorDeAquisicao
		{
			get => mValorDeAquisicao;
			set
			{
				// Decimal == ignores scale: 1500.0 replacing 1500.00 returns early, and the stored
				// scale remains.
				if (mValorDeAquisicao == value) return;
				mValorDeAquisicao = value;
				NotifyPropertyChanged(nameof(ValorDeAquisicao));
			}
		}

		[Column]
		public decimal TaxaDeValorResidual
		{
			get => mTaxaDeValorResidual;
			set
			{
				// Any decimal is accepted here; no range is checked, so any value, negative
				// included, is stored as given.
				if (mTaxaDeValorResidual == value) return;
				mTaxaDeValorResidual = value;
				NotifyPropertyChanged(nameof(TaxaDeValorResidual));
			}
		}

		[Column]
		public int? VidaUtil
		{
			get => mVidaUtil;
			set
			{
				// Null and 0 differ here, so setting a life of 0 on an item that had none
				// notifies.
				if (Nullable.Equals(mVidaUtil, value)) return;
				mVidaUtil = value;
				NotifyPropertyChanged(nameof(VidaUtil));
			}
		}

		[Column]
		public string FrequenciaDeDepreciacao
		{
			get => mFrequenciaDeDepreciacao;
			set
			{
				if (String.Equals(mFrequenciaDeDepreciacao, value, StringComparison.Ordinal)) return;
				mFrequenciaDeDepreciacao = value;
				NotifyPropertyChanged(nameof(FrequenciaDeDepreciacao));
			}
		}

		[Column]
		public int? IdCentroDeCustoDepreciacao
		{
			get => mIdCentroDeCustoDepreciacao;
			set
			{
				if (Nullable.Equals(mIdCentroDeCustoDepreciacao, value)) return;
				mIdCentroDeCustoDepreciacao = value;
				NotifyPropertyChanged(nameof(IdCentroDeCustoDepreciacao));
			}
		}

		[Column]
		public int? IdContaDebitoDepreciacao
		{
			get => mIdContaDebitoDepreciacao;
			set
			{
				if (Nullable.Equals(mIdContaDebitoDepreciacao, value)) return;
				mIdContaDebitoDepreciacao = value;
				NotifyPropertyChanged(nameof(IdContaDebitoDepreciacao));
			}
		}

		[Column]
		public int? IdContaCreditoDepreciacao
		{
			get => mIdContaCreditoDepreciacao;
			set
			{
				if (Nullable.Equals(mIdContaCreditoDepreciacao, value)) return;
				mIdContaCreditoDepreciacao = value;
				NotifyPropertyChanged(nameof(IdContaCreditoDepreciacao));
			}
		}

		/// <summary>
		/// Until set or loaded, the fields hold their defaults: 0 for the ints and decimals, null
		/// for the strings, the nullable ints and the date, and false for Ativo.
		/// </summary>
		private int mId;
		private byte[] mTimeStamp;
		private string mDescricao;
		private string mCodigoDeFrota;
		private int? mIdCategoria;
		private int mIdEmpresa;
		private int? mIdUnidadeDeNegocio;
		private int? mIdCentroDeCusto;
		private int? mIdProprietario;
		private int? mIdItemPai;
		private bool mAtivo;
		private DateTime? mDataDeAquisicao;
		private decimal mValorDeAquisicao;
		private decimal mTaxaDeValorResidual;
		private int? mVidaUtil;
		private string mFrequenciaDeDepreciacao;
		private int? mIdCentroDeCustoDepreciacao;
		private int? mIdContaDebitoDepreciacao;
		private int? mIdContaCreditoDepreciacao;
	}
}
