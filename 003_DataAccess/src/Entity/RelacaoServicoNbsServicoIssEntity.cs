/*
 * Maps the RelacaoServicoNbsServicoIss table for LINQ to SQL as a row that pairs an IdServicoNbs
 * with an IdServicoIss under a generated key, with setters that notify only on change.
 */
using System.Data.Linq.Mapping;
using Domain.entity;
using Domain.helper;

namespace DataAccess.Entity
{
	[Table(Name = "RelacaoServicoNbsServicoIss")]
	public class RelacaoServicoNbsServicoIssEntity : BasicEntity
	{
		[Column(IsPrimaryKey = true, IsDbGenerated = true)]
		public override int Id
		{
			get => mId;
			set
			{
				if (mId == value) return;
				mId = value;
				NotifyPropertyChanged(BindingHelper.Id);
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
				NotifyPropertyChanged(BindingHelper.TimeStamp);
			}
		}
	
		/// <summary>
		/// Both ids are non-nullable ints stored as given; nothing here prevents the same pair from
		/// appearing in several rows.
		/// </summary>
		[Column]
		public int IdServicoNbs
		{
			get => mIdServicoNbs;
			set
			{
				if (mIdServicoNbs == value) return;
				mIdServicoNbs = value;
				NotifyPropertyChanged(BindingHelper.IdServicoNbs);
			}
		}
	
		[Column]
		public int IdServicoIss
		{
			get => mIdServicoIss;
			set
			{
				if (mIdServicoIss == value) return;
				mIdServicoIss = value;
				NotifyPropertyChanged(BindingHelper.IdServicoIss);
			}
		}
	
		#region IMembers
	
		int mId;
		byte[] mTimeStamp;
		int mIdServicoNbs;
		int mIdServicoIss;
	
		#endregion
	}
}
