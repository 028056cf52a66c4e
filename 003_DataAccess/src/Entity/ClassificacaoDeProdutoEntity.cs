/*
 * Maps a ClassificacaoDeProduto row: a dated grading of one stock item, optionally tied to a
 * customer or supplier and to a weighing, with four percentages and free notes. Setters store and
 * notify only on a real change. They use the == operator, which is lifted for int? and compares
 * contents ordinally for string, giving the same results as Equals.
 */
using System;
using System.Data.Linq.Mapping;
using Domain.entity;

namespace DataAccess.Entity
{
	/// <summary>
	/// Maps one row of ClassificacaoDeProduto: a quality grading of a product delivery, optionally
	/// taken from a weighing.
	/// </summary>
	[Table(Name = "ClassificacaoDeProduto")]
	public class ClassificacaoDeProdutoEntity : BasicEntity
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
		public DateTime Data
		{
			get => mData;
			set
			{
				if (mData == value) return;
				mData = value;
				NotifyPropertyChanged(nameof(Data));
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

		/// <summary>
		/// Lifted ==: null == null is true, so the setter returns early. null to 0 compares false,
		/// so the value is stored and notification follows.
		/// </summary>
		[Column]
		public int? IdClienteFornecedor
		{
			get => mIdClienteFornecedor;
			set
			{
				if (mIdClienteFornecedor == value) return;
				mIdClienteFornecedor = value;
				NotifyPropertyChanged(nameof(IdClienteFornecedor));
			}
		}

		/// <summary>
		/// This is nullable and independent of IdClienteFornecedor, so either one can be set
		/// without the other.
		/// </summary>
		[Column]
		public int? IdPesagem
		{
			get => mIdPesagem;
			set
			{
				if (mIdPesagem == value) return;
				mIdPesagem = value;
				NotifyPropertyChanged(nameof(IdPesagem));
			}
		}

		/// <summary>
		/// The four percentages are plain decimals with no range check here, so values below 0 or
		/// above 100 are stored as given. 12.5 and 12.50 compare equal and do not notify.
		/// </summary>
		[Column]
		public decimal PercentagemDeUmidade
		{
			get => mPercentagemDeUmidade;
			set
			{
				if (mPercentagemDeUmidade == value) return;
				mPercentagemDeUmidade = value;
				NotifyPropertyChanged(nameof(PercentagemDeUmidade));
			}
		}

		[Column]
		public decimal PercentagemDeImpurezas
		{
			get => mPercentagemDeImpurezas;
			set
			{
				if (mPercentagemDeImpurezas == value) return;
				mPercentagemDeImpurezas = value;
				NotifyPropertyChanged(nameof(PercentagemDeImpurezas));
			}
		}

		[Column]
		public decimal PercentagemDeAvariados
		{
			get => mPercentagemDeAvariados;
			set
			{
				if (mPercentagemDeAvariados == value) return;
				mPercentagemDeAvariados = value;
				NotifyPropertyChanged(nameof(PercentagemDeAvariados));
			}
		}

		[Column]
		public decimal PercentagemDeQuebrados
		{
			get => mPercentagemDeQuebrados;
			set
			{
				if (mPercentagemDeQuebrados == value) return;
				mPercentagemDeQuebrados = value;
				NotifyPropertyChanged(nameof(PercentagemDeQuebrados));
			}
		}

		[Column]
		public string Observacoes
		{
			get => mObservacoes;
			set
			{
				// String == compares contents ordinally, not references: "ok" to "OK" notifies,
				// and null to null does not.
				if (mObservacoes == value) return;
				mObservacoes = value;
				NotifyPropertyChanged(nameof(Observacoes));
			}
		}

		/// <summary>
		/// Backing fields; Data starts at DateTime.MinValue until it is set.
		/// </summary>
		private int mId;
		private byte[] mTimeStamp;
		private DateTime mData;
		private int mIdItemDeEstoque;
		private int? mIdClienteFornecedor;
		private int? mIdPesagem;
		private decimal mPercentagemDeUmidade;
		private decimal mPercentagemDeImpurezas;
		private decimal mPercentagemDeAvariados;
		private decimal mPercentagemDeQuebrados;
		private string mObservacoes;
	}
}
