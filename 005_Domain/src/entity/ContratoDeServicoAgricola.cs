/*
 * Maps the contract header row: company, supplier, number, validity dates, note and situation.
 * Each setter raises PropertyChanged only on a real change. The operations list sits beside the
 * columns and is never touched by the setters, so changing it raises no notification.
 */
using System;
using System.Collections.Generic;
using System.Data.Linq.Mapping;

namespace Domain.entity
{
	/// <summary>
	/// Legacy mapping of the ContratoDeServicoAgricola table (contracts of agricultural services with
	/// a supplier), saved with its operations by the older contract screen.
	/// </summary>
	[Table(Name = "ContratoDeServicoAgricola")]
	public class ContratoDeServicoAgricola : BasicEntity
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
		/// IdEmpresa and IdFornecedor are not nullable. A contract created without them holds 0,
		/// which the setters treat as an ordinary value.
		/// </summary>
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
		public int IdFornecedor
		{
			get => mIdFornecedor;
			set
			{
				if (mIdFornecedor == value) return;
				mIdFornecedor = value;
				NotifyPropertyChanged(nameof(IdFornecedor));
			}
		}

		[Column]
		public string NumeroContrato
		{
			get => mNumeroContrato;
			set
			{
				if (String.Equals(mNumeroContrato, value, StringComparison.Ordinal)) return;
				mNumeroContrato = value;
				NotifyPropertyChanged(nameof(NumeroContrato));
			}
		}

		/// <summary>
		/// DataInicio and DataTermino are set independently, and nothing here keeps DataTermino on
		/// or after DataInicio. DateTime equality compares ticks only, so a value differing just in
		/// Kind is not stored and raises nothing.
		/// </summary>
		[Column]
		public DateTime DataInicio
		{
			get => mDataInicio;
			set
			{
				if (mDataInicio == value) return;
				mDataInicio = value;
				NotifyPropertyChanged(nameof(DataInicio));
			}
		}

		[Column]
		public DateTime DataTermino
		{
			get => mDataTermino;
			set
			{
				if (mDataTermino == value) return;
				mDataTermino = value;
				NotifyPropertyChanged(nameof(DataTermino));
			}
		}

		[Column]
		public string Observacao
		{
			get => mObservacao;
			set
			{
				if (String.Equals(mObservacao, value, StringComparison.Ordinal)) return;
				mObservacao = value;
				NotifyPropertyChanged(nameof(Observacao));
			}
		}

		/// <summary>
		/// Situacao is free text compared ordinally. A change of letter case alone, or a switch
		/// between null and an empty string, counts as a change and raises a notification.
		/// </summary>
		[Column]
		public string Situacao
		{
			get => mSituacao;
			set
			{
				if (String.Equals(mSituacao, value, StringComparison.Ordinal)) return;
				mSituacao = value;
				NotifyPropertyChanged(nameof(Situacao));
			}
		}

		/// <summary>
		/// The operations of the contract; not a column. The manager saves them with the contract,
		/// replacing the stored set.
		/// </summary>
		public List<OperacaoDeContratoDeServicoAgricola> OperacoesDeServico { get; set; } = new List<OperacaoDeContratoDeServicoAgricola>();

		private int mId;
		private byte[] mTimeStamp;
		private int mIdEmpresa;
		private int mIdFornecedor;
		private string mNumeroContrato;
		private DateTime mDataInicio;
		private DateTime mDataTermino;
		private string mObservacao;
		private string mSituacao;
	}
}
