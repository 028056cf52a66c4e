/*
 * Maps a ContratoDeArmazenagem row for LINQ to SQL. The company and storage location are required
 * int columns, while crop year, client and business unit are int? and may stay null. Every setter
 * skips an unchanged value and otherwise stores it and calls NotifyPropertyChanged with the
 * property name.
 */
using System;
using System.Data.Linq.Mapping;
using Domain.entity;

namespace DataAccess.Entity
{
	/// <summary>
	/// Maps one row of ContratoDeArmazenagem: a grain storage contract for one storage location,
	/// whose products are rows of ProdutoDeContratoDeArmazenagem.
	/// </summary>
	[Table(Name = "ContratoDeArmazenagem")]
	public class ContratoDeArmazenagemEntity : BasicEntity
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
				// DateTime equality compares ticks only, so a value that differs just in Kind is
				// treated as unchanged and raises no notification.
				if (mData == value) return;
				mData = value;
				NotifyPropertyChanged(nameof(Data));
			}
		}

		[Column]
		public int? IdAnoAgricola
		{
			get => mIdAnoAgricola;
			set
			{
				// Lifted int? equality: null to null is no change, while null to 5 or 5 to null is
				// a change and notifies.
				if (mIdAnoAgricola == value) return;
				mIdAnoAgricola = value;
				NotifyPropertyChanged(nameof(IdAnoAgricola));
			}
		}

		/// <summary>
		/// Safra is a free string stored alongside IdAnoAgricola; nothing in this class keeps the
		/// two consistent.
		/// </summary>
		[Column]
		public string Safra
		{
			get => mSafra;
			set
			{
				if (String.Equals(mSafra, value, StringComparison.Ordinal)) return;
				mSafra = value;
				NotifyPropertyChanged(nameof(Safra));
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
		public int? IdCliente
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
		public int IdLocalDeArmazenagem
		{
			get => mIdLocalDeArmazenagem;
			set
			{
				if (mIdLocalDeArmazenagem == value) return;
				mIdLocalDeArmazenagem = value;
				NotifyPropertyChanged(nameof(IdLocalDeArmazenagem));
			}
		}

		[Column]
		public int? IdUnidadeDeNegocio
		{
			get => mIdUnidadeDeNegocio;
			set
			{
				if (mIdUnidadeDeNegocio == value) return;
				mIdUnidadeDeNegocio = value;
				NotifyPropertyChanged(nameof(IdUnidadeDeNegocio));
			}
		}

		[Column]
		public bool Ativo
		{
			get => mAtivo;
			set
			{
				// Ativo is false on a new instance until it is set.
				if (mAtivo == value) return;
				mAtivo = value;
				NotifyPropertyChanged(nameof(Ativo));
			}
		}

		#region IMembers

		int mId;
		byte[] mTimeStamp;
		DateTime mData;
		int? mIdAnoAgricola;
		string mSafra;
		int mIdEmpresa;
		int? mIdCliente;
		int mIdLocalDeArmazenagem;
		int? mIdUnidadeDeNegocio;
		bool mAtivo;

		#endregion
	}
}
