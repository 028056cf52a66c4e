using System;
using System.Data.Linq.Mapping;

namespace Domain.entity
{
	/// <summary>
	/// Legacy mapping of the TipoDeDocumento table: the types of the documents filed in the system
	/// ("NOTA FISCAL XML"...), kept by the document type screen and the services.
	/// </summary>
	[Table(Name = "TipoDeDocumento")]
	public class TipoDeDocumento : BasicEntity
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
		public string Tipo
		{
			get => mTipo;
			set
			{
				if (String.Equals(mTipo, value, StringComparison.Ordinal)) return;
				mTipo = value;
				NotifyPropertyChanged(nameof(Tipo));
			}
		}

		private int mId;
		private byte[] mTimeStamp;
		private string mTipo;
	}
}
