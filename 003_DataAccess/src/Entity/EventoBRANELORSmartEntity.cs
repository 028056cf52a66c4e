using System;
using System.Data.Linq.Mapping;
using Domain.entity;
using hbh = Domain.helper.BindingHelper;

namespace DataAccess.Entity
{
	/// <summary>
	/// Maps one row of EventoBRANELORSmart, one log entry from the integration. The three counters are
	/// stored as given, and nothing here checks that successes plus exceptions add up to the item
	/// count.
	/// </summary>
	[Table(Name = "EventoBRANELORSmart")]
	public class EventoBRANELORSmartEntity : BasicEntity
	{
		[Column(IsPrimaryKey = true, IsDbGenerated = true)]
		public override int Id
		{
			get => mId;
			set
			{
				if (mId == value) return;
				mId = value;
				NotifyPropertyChanged(hbh.Id);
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
				NotifyPropertyChanged(hbh.TimeStamp);
			}
		}
	
		/// <summary>
		/// DateTime compares by ticks, so setting a value with a different Kind but the same ticks
		/// raises no change notice.
		/// </summary>
		[Column]
		public DateTime DataEHora
		{
			get => mDataEHora;
			set
			{
				if (Equals(mDataEHora, value)) return;
				mDataEHora = value;
				NotifyPropertyChanged(hbh.DataEHora);
			}
		}
	
		[Column]
		public int NumeroDeItens
		{
			get => mNumeroDeItens;
			set
			{
				if (mNumeroDeItens == value) return;
				mNumeroDeItens = value;
				NotifyPropertyChanged(hbh.NumeroDeItens);
			}
		}
	
		[Column]
		public int NumeroDeSucessos
		{
			get => mNumeroDeSucessos;
			set
			{
				if (mNumeroDeSucessos == value) return;
				mNumeroDeSucessos = value;
				NotifyPropertyChanged(hbh.NumeroDeSucessos);
			}
		}
	
		[Column]
		public int NumeroDeExcecoes
		{
			get => mNumeroDeExcecoes;
			set
			{
				if (mNumeroDeExcecoes == value) return;
				mNumeroDeExcecoes = value;
				NotifyPropertyChanged(hbh.NumeroDeExcecoes);
			}
		}
	
		[Column]
		public string Origem
		{
			get => mOrigem;
			set
			{
				if (Equals(mOrigem, value)) return;
				mOrigem = value;
				NotifyPropertyChanged(hbh.Origem);
			}
		}
	
		[Column]
		public string Dados
		{
			get => mDados;
			set
			{
				if (Equals(mDados, value)) return;
				mDados = value;
				NotifyPropertyChanged(hbh.Dados);
			}
		}
	
		/// <summary>
		/// Excecoes is saved on its own and is never checked against NumeroDeExcecoes. A count of 2
		/// can sit beside empty text.
		/// </summary>
		[Column]
		public string Excecoes
		{
			get => mExcecoes;
			set
			{
				if (Equals(mExcecoes, value)) return;
				mExcecoes = value;
				NotifyPropertyChanged(hbh.Excecoes);
			}
		}
	
		#region IMembers
	
		int mId;
		byte[] mTimeStamp;
		DateTime mDataEHora;
		int mNumeroDeItens;
		int mNumeroDeSucessos;
		int mNumeroDeExcecoes;
		string mOrigem;
		string mDados;
		string mExcecoes;
	
		#endregion
	}
}
