/*
 * Maps one PalletDaProducaoPacking row to LINQ to SQL: a numbered pallet of a production order
 * with its technical sheet, box count and volume, plus an optional last event, confirmation date
 * and shipping invoice. Each setter stores the value and notifies only when Equals or == reports a
 * different value.
 */
using System;
using System.Data.Linq.Mapping;
using Domain.entity;

namespace DataAccess.Entity
{
	/// <summary>
	/// Maps one row of PalletDaProducaoPacking, a pallet produced in a packing production order.
	/// </summary>
	[Table(Name = "PalletDaProducaoPacking")]
	public class PalletDaProducaoPackingEntity : BasicEntity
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
		public int IdOrdemDeProducao
		{
			get => mIdOrdemDeProducao;
			set
			{
				if (mIdOrdemDeProducao == value) return;
				mIdOrdemDeProducao = value;
				NotifyPropertyChanged(nameof(IdOrdemDeProducao));
			}
		}

		/// <summary>
		/// NumeroDoPallet accepts any int, including zero. This class does not check it for
		/// uniqueness within IdOrdemDeProducao.
		/// </summary>
		[Column]
		public int NumeroDoPallet
		{
			get => mNumeroDoPallet;
			set
			{
				if (mNumeroDoPallet == value) return;
				mNumeroDoPallet = value;
				NotifyPropertyChanged(nameof(NumeroDoPallet));
			}
		}

		[Column]
		public int IdFichaTecnica
		{
			get => mIdFichaTecnica;
			set
			{
				if (mIdFichaTecnica == value) return;
				mIdFichaTecnica = value;
				NotifyPropertyChanged(nameof(IdFichaTecnica));
			}
		}

		[Column]
		public int Caixas
		{
			get => mCaixas;
			set
			{
				if (mCaixas == value) return;
				mCaixas = value;
				NotifyPropertyChanged(nameof(Caixas));
			}
		}

		/// <summary>
		/// Equals on boxed decimals compares by value, so replacing 2.5 with 2.50 returns early and
		/// the stored scale stays as it was.
		/// </summary>
		[Column]
		public decimal Volume
		{
			get => mVolume;
			set
			{
				if (Equals(mVolume, value)) return;
				mVolume = value;
				NotifyPropertyChanged(nameof(Volume));
			}
		}

		/// <summary>
		/// IdUltimoEvento, DataDaConfirmacao and IdNotaFiscalDeRemessa are nullable, and null
		/// leaves the link or date unset. Boxed Equals treats two nulls as equal.
		/// </summary>
		[Column]
		public int? IdUltimoEvento
		{
			get => mIdUltimoEvento;
			set
			{
				if (Equals(mIdUltimoEvento, value)) return;
				mIdUltimoEvento = value;
				NotifyPropertyChanged(nameof(IdUltimoEvento));
			}
		}

		/// <summary>
		/// Boxed DateTime Equals compares ticks only, so the same instant with a different Kind
		/// raises no notification.
		/// </summary>
		[Column]
		public DateTime? DataDaConfirmacao
		{
			get => mDataDaConfirmacao;
			set
			{
				if (Equals(mDataDaConfirmacao, value)) return;
				mDataDaConfirmacao = value;
				NotifyPropertyChanged(nameof(DataDaConfirmacao));
			}
		}

		[Column]
		public int? IdNotaFiscalDeRemessa
		{
			get => mIdNotaFiscalDeRemessa;
			set
			{
				if (Equals(mIdNotaFiscalDeRemessa, value)) return;
				mIdNotaFiscalDeRemessa = value;
				NotifyPropertyChanged(nameof(IdNotaFiscalDeRemessa));
			}
		}

		private int mId;
		private byte[] mTimeStamp;
		private int mIdOrdemDeProducao;
		private int mNumeroDoPallet;
		private int mIdFichaTecnica;
		private int mCaixas;
		private decimal mVolume;
		private int? mIdUltimoEvento;
		private DateTime? mDataDaConfirmacao;
		private int? mIdNotaFiscalDeRemessa;
	}
}
