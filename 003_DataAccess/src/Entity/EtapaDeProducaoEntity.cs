/*
 * Maps the EtapaDeProducao table for LINQ to SQL as a key, a row version and a Nome string, with
 * setters that call NotifyPropertyChanged only when the new value differs.
 */
using System.Data.Linq.Mapping;
using Domain.entity;
using Domain.helper;

namespace DataAccess.Entity
{
	[Table(Name = "EtapaDeProducao")]
	public class EtapaDeProducaoEntity : BasicEntity
	{
		/// <summary>
		/// The database generates the key on insert, so a new instance holds zero until it is
		/// saved.
		/// </summary>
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
	
		[Column]
		public string Nome
		{
			get => mNome;
			set
			{
				if (Equals(mNome, value)) return;
				mNome = value;
				NotifyPropertyChanged(BindingHelper.Nome);
			}
		}
	
		#region IMembers
	
		int mId;
		byte[] mTimeStamp;
		string mNome;
	
		#endregion
	}
}
