using System;
using System.Data.Linq.Mapping;
using Domain.entity;

namespace DataAccess.Entity
{
	/// <summary>
	/// Maps one row of TokenDeAutenticacao: a token that opens the integration endpoints on the
	/// database that holds it.
	/// </summary>
	[Table(Name = "TokenDeAutenticacao")]
	public class TokenDeAutenticacaoEntity : BasicEntity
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
		public string Token
		{
			get => mToken;
			set
			{
				if (String.Equals(mToken, value, StringComparison.Ordinal)) return;
				mToken = value;
				NotifyPropertyChanged(nameof(Token));
			}
		}

		private int mId;
		private byte[] mTimeStamp;
		private string mToken;
	}
}
