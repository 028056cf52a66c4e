/*
 * Maps one row per save of the permission tree. Id and TimeStamp notify on change like the other
 * entities, but DataEHora and IdUsuario are plain auto-properties.
 */
using System;
using System.Data.Linq.Mapping;
using Domain.entity;

namespace DataAccess.Entity
{
	/// <summary>
	/// Maps one row of VersaoDePermissaoPorFuncionalidade: one save of the permission tree.
	/// </summary>
	[Table(Name = "VersaoDePermissaoPorFuncionalidade")]
	public class VersaoDePermissaoPorFuncionalidadeEntity : BasicEntity
	{
		private int mId;
		private byte[] mTimeStamp;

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
		/// This property and IdUsuario raise no change notification when set, unlike Id and
		/// TimeStamp.
		/// </summary>
		[Column]
		public DateTime DataEHora { get; set; }

		[Column]
		public int IdUsuario { get; set; }
	}
}
