/*
 * Maps one production band of a prize policy, linked by IdPolitica: a kilogram range from
 * ProducaoInicialKg to ProducaoFinalKg and a value per kilogram. Each setter raises
 * NotifyPropertyChanged only when the value changes.
 */
using System;
using System.Data.Linq.Mapping;
using Domain.entity;

namespace DataAccess.Entity
{
	/// <summary>
	/// Maps one row of FaixaDePremiacaoEmbaladeiras, a production band of a prize policy.
	/// </summary>
	[Table(Name = "FaixaDePremiacaoEmbaladeiras")]
	public class FaixaDePremiacaoEmbaladeirasEntity : BasicEntity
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
		public int IdPolitica
		{
			get => mIdPolitica;
			set
			{
				if (mIdPolitica == value) return;
				mIdPolitica = value;
				NotifyPropertyChanged(nameof(IdPolitica));
			}
		}

		/// <summary>
		/// Equals here boxes both decimals and compares them with Decimal.Equals, which ignores
		/// scale: 500 and 500.000 are equal, so no event is raised.
		/// </summary>
		[Column]
		public decimal ProducaoInicialKg
		{
			get => mProducaoInicialKg;
			set
			{
				if (Equals(mProducaoInicialKg, value)) return;
				mProducaoInicialKg = value;
				NotifyPropertyChanged(nameof(ProducaoInicialKg));
			}
		}

		/// <summary>
		/// The setter accepts any value; no ordering against ProducaoInicialKg is checked, so a
		/// band from 1000 to 500 is stored as given.
		/// </summary>
		[Column]
		public decimal ProducaoFinalKg
		{
			get => mProducaoFinalKg;
			set
			{
				if (Equals(mProducaoFinalKg, value)) return;
				mProducaoFinalKg = value;
				NotifyPropertyChanged(nameof(ProducaoFinalKg));
			}
		}

		[Column]
		public decimal ValorPremioPorKg
		{
			get => mValorPremioPorKg;
			set
			{
				if (Equals(mValorPremioPorKg, value)) return;
				mValorPremioPorKg = value;
				NotifyPropertyChanged(nameof(ValorPremioPorKg));
			}
		}

		private int mId;
		private byte[] mTimeStamp;
		private int mIdPolitica;
		private decimal mProducaoInicialKg;
		private decimal mProducaoFinalKg;
		private decimal mValorPremioPorKg;
	}
}
