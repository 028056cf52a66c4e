using System;
using System.Data.Linq.Mapping;
using Domain.entity;

namespace DataAccess.Entity
{
	/// <summary>
	/// Maps one row of Cultura, a crop (soy, maize, grapes...).
	/// </summary>
	[Table(Name = "Cultura")]
	public class CulturaEntity : BasicEntity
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
		public string Nome
		{
			get => mNome;
			set
			{
				if (String.Equals(mNome, value, StringComparison.Ordinal)) return;
				mNome = value;
				NotifyPropertyChanged(nameof(Nome));
			}
		}

		/// <summary>
		/// The account debited with the cost of the crop's products when they are sold.
		/// </summary>
		[Column]
		public int? IdContaCmv
		{
			get => mIdContaCmv;
			set
			{
				if (mIdContaCmv == value) return;
				mIdContaCmv = value;
				NotifyPropertyChanged(nameof(IdContaCmv));
			}
		}

		/// <summary>
		/// The account that holds the costs of the crop's fields while they are being formed.
		/// </summary>
		[Column]
		public int? IdContaCulturasEmFormacao
		{
			get => mIdContaCulturasEmFormacao;
			set
			{
				if (mIdContaCulturasEmFormacao == value) return;
				mIdContaCulturasEmFormacao = value;
				NotifyPropertyChanged(nameof(IdContaCulturasEmFormacao));
			}
		}

		private int? mIdContaCmv;
		private int? mIdContaCulturasEmFormacao;

		[Column]
		public bool Ativo
		{
			get => mAtivo;
			set
			{
				if (mAtivo == value) return;
				mAtivo = value;
				NotifyPropertyChanged(nameof(Ativo));
			}
		}

		private int mId;
		private byte[] mTimeStamp;
		private string mNome;
		private bool mAtivo;
	}
}
