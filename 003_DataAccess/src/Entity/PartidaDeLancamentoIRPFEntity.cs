/*
 * Maps one PartidaDeLancamentoIRPF row to LINQ to SQL. It points to its IRPF entry and account,
 * optionally to a client or supplier and to a rural property, and to a provision entry and partida
 * through two required ids. Each setter stores the value and notifies only when its comparison
 * reports a change.
 */
using System;
using System.Data.Linq.Mapping;
using Domain.entity;

namespace DataAccess.Entity
{
	/// <summary>
	/// Maps one row of PartidaDeLancamentoIRPF: a debit or credit of an IRPF entry on an IRPF
	/// account, with the accounting entry and partida it came from.
	/// </summary>
	[Table(Name = "PartidaDeLancamentoIRPF")]
	public class PartidaDeLancamentoIRPFEntity : BasicEntity
	{
		/// <summary>
		/// The database generates this key on insert, and LINQ to SQL writes it back here.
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
		/// This row version is what LINQ to SQL compares on update and delete. Equals on arrays
		/// checks the reference only.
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
		public int IdLancamentoIRPF
		{
			get => mIdLancamentoIRPF;
			set
			{
				if (mIdLancamentoIRPF == value) return;
				mIdLancamentoIRPF = value;
				NotifyPropertyChanged(nameof(IdLancamentoIRPF));
			}
		}

		[Column]
		public int IdContaIRPF
		{
			get => mIdContaIRPF;
			set
			{
				if (mIdContaIRPF == value) return;
				mIdContaIRPF = value;
				NotifyPropertyChanged(nameof(IdContaIRPF));
			}
		}

		[Column]
		public int? IdClienteFornecedor
		{
			get => mIdClienteFornecedor;
			set
			{
				// The lifted == on int? treats null and null as equal and null against any id as
				// different, so clearing the link notifies once.
				if (mIdClienteFornecedor == value) return;
				mIdClienteFornecedor = value;
				NotifyPropertyChanged(nameof(IdClienteFornecedor));
			}
		}

		[Column]
		public int? IdImovelRural
		{
			get => mIdImovelRural;
			set
			{
				if (mIdImovelRural == value) return;
				mIdImovelRural = value;
				NotifyPropertyChanged(nameof(IdImovelRural));
			}
		}

		[Column]
		public string Historico
		{
			get => mHistorico;
			set
			{
				// String == compares values ordinally and by case, so replacing "ABC" with "abc"
				// is a change.
				if (mHistorico == value) return;
				mHistorico = value;
				NotifyPropertyChanged(nameof(Historico));
			}
		}

		[Column]
		public string HistoricoComplementar
		{
			get => mHistoricoComplementar;
			set
			{
				if (mHistoricoComplementar == value) return;
				mHistoricoComplementar = value;
				NotifyPropertyChanged(nameof(HistoricoComplementar));
			}
		}

		/// <summary>
		/// Unlike the optional links above, both provision ids are non-nullable ints, so a new
		/// partida holds zero in each until they are set.
		/// </summary>
		[Column]
		public int IdLancamentoProvisao
		{
			get => mIdLancamentoProvisao;
			set
			{
				if (mIdLancamentoProvisao == value) return;
				mIdLancamentoProvisao = value;
				NotifyPropertyChanged(nameof(IdLancamentoProvisao));
			}
		}

		[Column]
		public int IdPartidaProvisao
		{
			get => mIdPartidaProvisao;
			set
			{
				if (mIdPartidaProvisao == value) return;
				mIdPartidaProvisao = value;
				NotifyPropertyChanged(nameof(IdPartidaProvisao));
			}
		}

		/// <summary>
		/// Debit and credit are separate nullable columns. This class does not require that only
		/// one of them is filled, or that either one is positive.
		/// </summary>
		[Column]
		public decimal? ValorDebito
		{
			get => mValorDebito;
			set
			{
				// The lifted decimal == ignores scale: going from 5.0 to 5.00 is no change, while
				// going from null to 0 is a change.
				if (mValorDebito == value) return;
				mValorDebito = value;
				NotifyPropertyChanged(nameof(ValorDebito));
			}
		}

		[Column]
		public decimal? ValorCredito
		{
			get => mValorCredito;
			set
			{
				if (mValorCredito == value) return;
				mValorCredito = value;
				NotifyPropertyChanged(nameof(ValorCredito));
			}
		}

		private int mId;
		private byte[] mTimeStamp;
		private int mIdLancamentoIRPF;
		private int mIdContaIRPF;
		private int? mIdClienteFornecedor;
		private int? mIdImovelRural;
		private string mHistorico;
		private string mHistoricoComplementar;
		private int mIdLancamentoProvisao;
		private int mIdPartidaProvisao;
		private decimal? mValorDebito;
		private decimal? mValorCredito;
	}
}
