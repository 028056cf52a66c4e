/*
 * Maps one OperacaoDeContratoDeServicoAgricola row for LINQ to SQL and reports edits through the
 * base class. Every setter compares the incoming value with its backing field and returns early on
 * a match; otherwise it stores the value and calls NotifyPropertyChanged with the property's name,
 * so bound views refresh only on a real change. ValorTotal is stored as given; nothing here
 * derives it from Quantidade and Valor.
 */
using System;
using System.Data.Linq.Mapping;

namespace Domain.entity
{
	/// <summary>
	/// Legacy mapping of the OperacaoDeContratoDeServicoAgricola table: one contracted operation
	/// with quantity, unit price and total.
	/// </summary>
	[Table(Name = "OperacaoDeContratoDeServicoAgricola")]
	public class OperacaoDeContratoDeServicoAgricola : BasicEntity
	{
		/// <summary>
		/// IsDbGenerated means the database assigns the key on insert, and LINQ to SQL writes it
		/// back through this setter, which then raises a notification.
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
		/// The version column takes part in LINQ to SQL's optimistic concurrency checks. Equals
		/// here compares array references, so a new array with the same bytes still counts as a
		/// change and notifies.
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
		public int IdContratoDeServicoAgricola
		{
			get => mIdContratoDeServicoAgricola;
			set
			{
				if (mIdContratoDeServicoAgricola == value) return;
				mIdContratoDeServicoAgricola = value;
				NotifyPropertyChanged(nameof(IdContratoDeServicoAgricola));
			}
		}

		[Column]
		public int IdOperacaoAgricola
		{
			get => mIdOperacaoAgricola;
			set
			{
				if (mIdOperacaoAgricola == value) return;
				mIdOperacaoAgricola = value;
				NotifyPropertyChanged(nameof(IdOperacaoAgricola));
			}
		}

		[Column]
		public int IdCultura
		{
			get => mIdCultura;
			set
			{
				if (mIdCultura == value) return;
				mIdCultura = value;
				NotifyPropertyChanged(nameof(IdCultura));
			}
		}

		[Column]
		public int IdUnidadeDeMedida
		{
			get => mIdUnidadeDeMedida;
			set
			{
				if (mIdUnidadeDeMedida == value) return;
				mIdUnidadeDeMedida = value;
				NotifyPropertyChanged(nameof(IdUnidadeDeMedida));
			}
		}

		/// <summary>
		/// Decimal equality ignores scale, so setting 2.50m over 2.5m returns early and raises no
		/// notification.
		/// </summary>
		[Column]
		public decimal Quantidade
		{
			get => mQuantidade;
			set
			{
				if (mQuantidade == value) return;
				mQuantidade = value;
				NotifyPropertyChanged(nameof(Quantidade));
			}
		}

		[Column]
		public decimal Valor
		{
			get => mValor;
			set
			{
				if (mValor == value) return;
				mValor = value;
				NotifyPropertyChanged(nameof(Valor));
			}
		}

		[Column]
		public decimal ValorTotal
		{
			get => mValorTotal;
			set
			{
				if (mValorTotal == value) return;
				mValorTotal = value;
				NotifyPropertyChanged(nameof(ValorTotal));
			}
		}

		private int mId;
		private byte[] mTimeStamp;
		private int mIdContratoDeServicoAgricola;
		private int mIdOperacaoAgricola;
		private int mIdCultura;
		private int mIdUnidadeDeMedida;
		private decimal mQuantidade;
		private decimal mValor;
		private decimal mValorTotal;
	}
}
