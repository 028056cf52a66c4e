/*
 * Maps an e-mail template to a LINQ to SQL row with a generated key and a version column. The text
 * columns are auto-properties that raise no change notification.
 */
using System;
using System.Data.Linq.Mapping;
using Domain.entity;

namespace DataAccess.Entity
{
	/// <summary>
	/// Maps one row of ModeloDeEmail: the subject and body of an e-mail kind.
	/// </summary>
	[Table(Name = "ModeloDeEmail")]
	public class ModeloDeEmailEntity : BasicEntity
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
		/// Tipo is free text, and nothing in this class restricts its values.
		/// </summary>
		[Column]
		public string Tipo { get; set; }

		/// <summary>
		/// The company is nullable, so a template row may belong to no company.
		/// </summary>
		[Column]
		public int? IdEmpresa { get; set; }

		[Column]
		public string Assunto { get; set; }

		[Column]
		public string Corpo { get; set; }
	}
}
