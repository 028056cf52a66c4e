/*
 * Holds one weighing of one animal as a LINQ to SQL row. Id is filled by the database on insert,
 * TimeStamp is the version column used for concurrency checks, and each setter raises
 * NotifyPropertyChanged only when the new value differs.
 */
using System;
using System.Data.Linq.Mapping;
using Domain.entity;

namespace DataAccess.Entity
{
	/// <summary>
	/// Maps one row of PesagemDeAnimal: a weighing of an animal (kg).
	/// </summary>
	[Table(Name = "PesagemDeAnimal")]
	public class PesagemDeAnimalEntity : BasicEntity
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
		public int IdAnimal
		{
			get => mIdAnimal;
			set
			{
				if (mIdAnimal == value) return;
				mIdAnimal = value;
				NotifyPropertyChanged(nameof(IdAnimal));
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
		public decimal Peso
		{
			get => mPeso;
			set
			{
				// Decimal equality ignores scale, so setting 12.50 over a stored 12.5 returns
				// early and keeps the old scale.
				if (mPeso == value) return;
				mPeso = value;
				NotifyPropertyChanged(nameof(Peso));
			}
		}

		[Column]
		public int? IdPesagemVacinacao
		{
			get => mIdPesagemVacinacao;
			set
			{
				// Lifted int? equality treats null against null as equal and skips it, while null
				// against 5 counts as a change.
				if (mIdPesagemVacinacao == value) return;
				mIdPesagemVacinacao = value;
				NotifyPropertyChanged(nameof(IdPesagemVacinacao));
			}
		}

		private int mId;
		private byte[] mTimeStamp;
		private int mIdAnimal;
		private DateTime mData;
		private decimal mPeso;
		private int? mIdPesagemVacinacao;
	}
}
