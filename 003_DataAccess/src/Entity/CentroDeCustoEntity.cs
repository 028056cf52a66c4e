/*
 * Maps a CentroDeCusto row with change-notifying properties. Each setter returns early on an equal
 * value, and otherwise stores the value and calls NotifyPropertyChanged. Strings are compared
 * ordinally, and nullable fields go through object.Equals.
 */
using System;
using System.Data.Linq.Mapping;
using Domain.entity;

namespace DataAccess.Entity
{
	/// <summary>
	/// Maps one row of CentroDeCusto, a cost centre of a business unit.
	/// </summary>
	[Table(Name = "CentroDeCusto")]
	public class CentroDeCustoEntity : BasicEntity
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
		/// This is the row version for optimistic concurrency. The array is compared by reference,
		/// so any newly assigned array notifies.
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
		public string Tipo
		{
			get => mTipo;
			set
			{
				if (String.Equals(mTipo, value, StringComparison.Ordinal)) return;
				mTipo = value;
				NotifyPropertyChanged(nameof(Tipo));
			}
		}

		/// <summary>
		/// No default is set here, so a new instance starts with Ativo false until it is assigned.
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

		/// <summary>
		/// IdUnidade is a required int, while the unit of measure, capacity and produced quantity
		/// are nullable and may be absent.
		/// </summary>
		[Column]
		public int IdUnidade
		{
			get => mIdUnidade;
			set
			{
				if (mIdUnidade == value) return;
				mIdUnidade = value;
				NotifyPropertyChanged(nameof(IdUnidade));
			}
		}

		[Column]
		public int? IdUnidadeDeMedida
		{
			get => mIdUnidadeDeMedida;
			set
			{
				if (Equals(mIdUnidadeDeMedida, value)) return;
				mIdUnidadeDeMedida = value;
				NotifyPropertyChanged(nameof(IdUnidadeDeMedida));
			}
		}

		[Column]
		public decimal? Capacidade
		{
			get => mCapacidade;
			set
			{
				// Boxed decimal equality ignores scale, so 10.0 replacing 10.00 returns early,
				// while null to 0 counts as a change.
				if (Equals(mCapacidade, value)) return;
				mCapacidade = value;
				NotifyPropertyChanged(nameof(Capacidade));
			}
		}

		[Column]
		public decimal? QuantidadeProduzida
		{
			get => mQuantidadeProduzida;
			set
			{
				if (Equals(mQuantidadeProduzida, value)) return;
				mQuantidadeProduzida = value;
				NotifyPropertyChanged(nameof(QuantidadeProduzida));
			}
		}

		private int mId;
		private byte[] mTimeStamp;
		private string mNome;
		private string mTipo;
		private bool mAtivo;
		private int mIdUnidade;
		private int? mIdUnidadeDeMedida;
		private decimal? mCapacidade;
		private decimal? mQuantidadeProduzida;
	}
}
