/*
 * Maps the EventoBRANELORSmart table for LINQ to SQL as a database-generated key, a row version,
 * the moment of the event, three integer counters and three text columns. Every setter compares
 * the incoming value with the stored one and calls NotifyPropertyChanged only on a change, so
 * assigning the same value twice calls it once.
 */
using System;
using System.Data.Linq.Mapping;
using Domain.entity;
using Domain.helper;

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
				NotifyPropertyChanged(BindingHelper.Id);
			}
		}
	
		/// <summary>
		/// Marked as the version column, so LINQ to SQL uses it to detect concurrent changes on
		/// update and delete and refreshes it after each save.
		/// </summary>
		[Column(IsVersion = true)]
		public override byte[] TimeStamp
		{
			get => mTimeStamp;
			set
			{
				// Equals on two arrays compares references, so a new array with the same bytes
				// still counts as a change and notifies.
				if (Equals(mTimeStamp, value)) return;
				mTimeStamp = value;
				NotifyPropertyChanged(BindingHelper.TimeStamp);
			}
		}
	
		[Column]
		public DateTime DataEHora
		{
			get => mDataEHora;
			set
			{
				// Equals boxes both DateTime values and compares them by value, so reassigning the
				// same moment does not notify.
				if (Equals(mDataEHora, value)) return;
				mDataEHora = value;
				NotifyPropertyChanged(BindingHelper.DataEHora);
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
				NotifyPropertyChanged(BindingHelper.NumeroDeItens);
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
				NotifyPropertyChanged(BindingHelper.NumeroDeSucessos);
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
				NotifyPropertyChanged(BindingHelper.NumeroDeExcecoes);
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
				NotifyPropertyChanged(BindingHelper.Origem);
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
				NotifyPropertyChanged(BindingHelper.Dados);
			}
		}
	
		[Column]
		public string Excecoes
		{
			get => mExcecoes;
			set
			{
				if (Equals(mExcecoes, value)) return;
				mExcecoes = value;
				NotifyPropertyChanged(BindingHelper.Excecoes);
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
