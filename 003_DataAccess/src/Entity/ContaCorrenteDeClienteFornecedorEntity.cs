/*
 * Maps a ContaCorrenteDeClienteFornecedor row: one bank account, identified by bank, branch code
 * and number, belonging to one customer or supplier. Setters skip equal values, and otherwise
 * store the value and call NotifyPropertyChanged.
 */
using System;
using System.Data.Linq.Mapping;
using Domain.entity;

namespace DataAccess.Entity
{
	/// <summary>
	/// Maps one row of ContaCorrenteDeClienteFornecedor, a bank account of a customer or supplier.
	/// </summary>
	[Table(Name = "ContaCorrenteDeClienteFornecedor")]
	public class ContaCorrenteDeClienteFornecedorEntity : BasicEntity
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
		/// These are required int links with no mapped association, so one customer or supplier can
		/// have several rows here.
		/// </summary>
		[Column]
		public int IdClienteFornecedor
		{
			get => mIdClienteFornecedor;
			set
			{
				if (mIdClienteFornecedor == value) return;
				mIdClienteFornecedor = value;
				NotifyPropertyChanged(nameof(IdClienteFornecedor));
			}
		}

		[Column]
		public int IdBanco
		{
			get => mIdBanco;
			set
			{
				if (mIdBanco == value) return;
				mIdBanco = value;
				NotifyPropertyChanged(nameof(IdBanco));
			}
		}

		/// <summary>
		/// Branch and account numbers are strings, which keeps leading zeros and separators
		/// exactly. Under ordinal comparison, "0012" and "12" differ and notify.
		/// </summary>
		[Column]
		public string CodigoAgencia
		{
			get => mCodigoAgencia;
			set
			{
				if (String.Equals(mCodigoAgencia, value, StringComparison.Ordinal)) return;
				mCodigoAgencia = value;
				NotifyPropertyChanged(nameof(CodigoAgencia));
			}
		}

		[Column]
		public string Numero
		{
			get => mNumero;
			set
			{
				if (String.Equals(mNumero, value, StringComparison.Ordinal)) return;
				mNumero = value;
				NotifyPropertyChanged(nameof(Numero));
			}
		}

		/// <summary>
		/// Backing fields start at 0 and null on a new instance.
		/// </summary>
		private int mId;
		private byte[] mTimeStamp;
		private int mIdClienteFornecedor;
		private int mIdBanco;
		private string mCodigoAgencia;
		private string mNumero;
	}
}
