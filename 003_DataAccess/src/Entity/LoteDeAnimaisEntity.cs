/*
 * Maps the LoteDeAnimais table for LINQ to SQL as a caller-supplied key, a row version, an IdLocal
 * integer and a Numero string, with setters that notify only on a new value.
 */
using System.Data.Linq.Mapping;
using Domain.entity;
using Domain.helper;

namespace DataAccess.Entity
{
	[Table(Name = "LoteDeAnimais")]
	public class LoteDeAnimaisEntity : BasicEntity
	{
		/// <summary>
		/// IsDbGenerated is false, so the key must be set before insert; two new instances left at
		/// zero would carry the same key.
		/// </summary>
		[Column(IsPrimaryKey = true, IsDbGenerated = false)]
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
	
		[Column]
		public int IdLocal
		{
			get => mIdLocal;
			set
			{
				if (mIdLocal == value) return;
				mIdLocal = value;
				NotifyPropertyChanged(BindingHelper.IdLocal);
			}
		}
	
		[Column]
		public string Numero
		{
			get => mNumero;
			set
			{
				if (Equals(mNumero, value)) return;
				mNumero = value;
				NotifyPropertyChanged(BindingHelper.Numero);
			}
		}
	
		#region IMembers
	
		int mId;
		byte[] mTimeStamp;
		int mIdLocal;
		string mNumero;
	
		#endregion
	}
}
