/*
 * Maps a ContratoDeServicos row for LINQ to SQL. Company, client and start date are required
 * columns, while the end date may be null. Every setter compares the new value with its backing
 * field, and only on a difference stores it and calls NotifyPropertyChanged.
 */
using System;
using System.Data.Linq.Mapping;
using Domain.entity;

namespace DataAccess.Entity
{
	/// <summary>
	/// Maps one row of ContratoDeServicos, a contract to provide services to a client; its items
	/// and their instalments are rows of their own.
	/// </summary>
	[Table(Name = "ContratoDeServicos")]
	public class ContratoDeServicosEntity : BasicEntity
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

		/// <summary>
		/// IdCliente is a plain int here, so a new instance holds 0 until a client is assigned.
		/// </summary>
		[Column]
		public int IdCliente
		{
			get => mIdCliente;
			set
			{
				if (mIdCliente == value) return;
				mIdCliente = value;
				NotifyPropertyChanged(nameof(IdCliente));
			}
		}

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
		public DateTime? DataTermino
		{
			get => mDataTermino;
			set
			{
				// Nullable comparison: clearing DataTermino to null from a set date counts as a
				// change and notifies.
				if (mDataTermino == value) return;
				mDataTermino = value;
				NotifyPropertyChanged(nameof(DataTermino));
			}
		}

		[Column]
		public string Observacoes
		{
			get => mObservacoes;
			set
			{
				// Ordinal comparison treats null and an empty string as different values, so
				// switching between them notifies.
				if (String.Equals(mObservacoes, value, StringComparison.Ordinal)) return;
				mObservacoes = value;
				NotifyPropertyChanged(nameof(Observacoes));
			}
		}

		private int mId;
		private byte[] mTimeStamp;
		private string mNumero;
		private int mIdEmpresa;
		private int mIdCliente;
		private DateTime mDataInicio;
		private DateTime? mDataTermino;
		private string mObservacoes;
	}
}
