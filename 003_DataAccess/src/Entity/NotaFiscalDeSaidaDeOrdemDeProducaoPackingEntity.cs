/*
 * Maps a link row that pairs a production order id with an outgoing invoice id. It uses the same
 * setters as the other entities: store the value and call NotifyPropertyChanged only when it
 * changes.
 */
using System;
using System.Data.Linq.Mapping;
using Domain.entity;

namespace DataAccess.Entity
{
	/// <summary>
	/// Maps one row of NotaFiscalDeSaidaDeOrdemDeProducaoPacking, an outgoing invoice related to a packing production order.
	/// </summary>
	[Table(Name = "NotaFiscalDeSaidaDeOrdemDeProducaoPacking")]
	public class NotaFiscalDeSaidaDeOrdemDeProducaoPackingEntity : BasicEntity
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
		/// Both ids are plain ints that hold 0 on a new instance until set. Nothing in this class
		/// prevents two rows with the same pair.
		/// </summary>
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

		[Column]
		public int IdNotaFiscalDeSaida
		{
			get => mIdNotaFiscalDeSaida;
			set
			{
				if (mIdNotaFiscalDeSaida == value) return;
				mIdNotaFiscalDeSaida = value;
				NotifyPropertyChanged(nameof(IdNotaFiscalDeSaida));
			}
		}

		private int mId;
		private byte[] mTimeStamp;
		private int mIdOrdemDeProducao;
		private int mIdNotaFiscalDeSaida;
	}
}
