/*
 * Maps one OrdemDeServicoFrotas row to LINQ to SQL. Each column property that has a backing field
 * calls NotifyPropertyChanged with its own name, and only after the stored value actually changes.
 * IdCliente, IdFornecedor, Valor and PercentualDeRebate are plain auto-properties that never make
 * that call.
 */
using System;
using System.Data.Linq.Mapping;
using Domain.entity;

namespace DataAccess.Entity
{
	/// <summary>
	/// Maps one row of OrdemDeServicoFrotas: a service order of the fleet of a company.
	/// </summary>
	[Table(Name = "OrdemDeServicoFrotas")]
	public class OrdemDeServicoFrotasEntity : BasicEntity
	{
		/// <summary>
		/// The database generates the key, and LINQ to SQL reads it back into Id after the insert,
		/// so a new order holds the int default of zero until then.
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

		/// <summary>
		/// IsVersion makes this the row-version column that LINQ to SQL checks on update and delete
		/// for optimistic concurrency. Equals on two arrays compares references, so a new array
		/// with the same bytes still counts as a change and notifies.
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
		public string Numero
		{
			get => mNumero;
			set
			{
				// Object.Equals falls through to string equality, which is ordinal and treats two
				// nulls as equal.
				if (Equals(mNumero, value)) return;
				mNumero = value;
				NotifyPropertyChanged(nameof(Numero));
			}
		}

		[Column]
		public DateTime DataDeAbertura
		{
			get => mDataDeAbertura;
			set
			{
				// DateTime == compares ticks only, so a value with the same ticks but a different
				// Kind returns early and raises no notification.
				if (mDataDeAbertura == value) return;
				mDataDeAbertura = value;
				NotifyPropertyChanged(nameof(DataDeAbertura));
			}
		}

		[Column]
		public DateTime? DataDeEncerramento
		{
			get => mDataDeEncerramento;
			set
			{
				// The lifted == treats two nulls as equal and a null against any date as
				// different, so clearing the closing date notifies once.
				if (mDataDeEncerramento == value) return;
				mDataDeEncerramento = value;
				NotifyPropertyChanged(nameof(DataDeEncerramento));
			}
		}

		[Column]
		public string Descricao
		{
			get => mDescricao;
			set
			{
				if (Equals(mDescricao, value)) return;
				mDescricao = value;
				NotifyPropertyChanged(nameof(Descricao));
			}
		}

		[Column]
		public string Situacao
		{
			get => mSituacao;
			set
			{
				if (Equals(mSituacao, value)) return;
				mSituacao = value;
				NotifyPropertyChanged(nameof(Situacao));
			}
		}

		/// <summary>
		/// This and the three columns below are auto-properties. Setting them stores the value but
		/// makes no NotifyPropertyChanged call.
		/// </summary>
		[Column]
		public int? IdCliente { get; set; }

		[Column]
		public int? IdFornecedor { get; set; }

		[Column]
		public decimal Valor { get; set; }

		[Column]
		public decimal PercentualDeRebate { get; set; }

		private int mId;
		private byte[] mTimeStamp;
		private int mIdEmpresa;
		private string mNumero;
		private DateTime mDataDeAbertura;
		private DateTime? mDataDeEncerramento;
		private string mDescricao;
		private string mSituacao;
	}
}
