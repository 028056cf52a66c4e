/*
 * Maps one moisture band of a reception cost table, linked to its table by IdTabela. Every setter
 * compares the incoming value with its field and calls NotifyPropertyChanged only when they
 * differ, so listeners hear only about real edits.
 */
using System.Data.Linq.Mapping;
using Domain.entity;

namespace DataAccess.Entity
{
	/// <summary>
	/// Maps one row of FaixaDeCustoDeRecepcao: one moisture band of a reception cost table, with
	/// the cost per tonne and the percentage of product retained.
	/// </summary>
	[Table(Name = "FaixaDeCustoDeRecepcao")]
	public class FaixaDeCustoDeRecepcaoEntity : BasicEntity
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

		/// <summary>
		/// IsVersion makes LINQ to SQL use this value for optimistic concurrency on update; Equals
		/// on two arrays compares references, so a new array with the same bytes still counts as a
		/// change.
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
		public int IdTabela
		{
			get => mIdTabela;
			set
			{
				if (mIdTabela == value) return;
				mIdTabela = value;
				NotifyPropertyChanged(nameof(IdTabela));
			}
		}

		/// <summary>
		/// Decimal == ignores scale: with 14.0 stored, setting 14.00 returns early and raises no
		/// notification.
		/// </summary>
		[Column]
		public decimal Umidade
		{
			get => mUmidade;
			set
			{
				if (mUmidade == value) return;
				mUmidade = value;
				NotifyPropertyChanged(nameof(Umidade));
			}
		}

		[Column]
		public decimal CustoPorTonelada
		{
			get => mCustoPorTonelada;
			set
			{
				if (mCustoPorTonelada == value) return;
				mCustoPorTonelada = value;
				NotifyPropertyChanged(nameof(CustoPorTonelada));
			}
		}

		[Column]
		public decimal PercDeRetencao
		{
			get => mPercDeRetencao;
			set
			{
				if (mPercDeRetencao == value) return;
				mPercDeRetencao = value;
				NotifyPropertyChanged(nameof(PercDeRetencao));
			}
		}

		#region IMembers

		int mId;
		byte[] mTimeStamp;
		int mIdTabela;
		decimal mUmidade;
		decimal mCustoPorTonelada;
		decimal mPercDeRetencao;

		#endregion
	}
}
