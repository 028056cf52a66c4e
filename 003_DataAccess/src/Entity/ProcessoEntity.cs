/*
 * Maps the Processo table for LINQ to SQL with a caller-supplied key, a row version, four text
 * columns and an optional IdOrigem, each setter storing and notifying only on a changed value.
 */
using System.Data.Linq.Mapping;
using Domain.entity;
using Domain.helper;

namespace DataAccess.Entity
{
	[Table(Name = "Processo")]
	public class ProcessoEntity : BasicEntity
	{
		/// <summary>
		/// The database does not generate this key, so it has to be assigned before the row is
		/// inserted.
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
	
		/// <summary>
		/// IdOrigem is nullable, so a row may have no source id; Equals treats two nulls as equal
		/// and null against a number as a change.
		/// </summary>
		[Column]
		public int? IdOrigem
		{
			get => mIdOrigem;
			set
			{
				if (Equals(mIdOrigem, value)) return;
				mIdOrigem = value;
				NotifyPropertyChanged(BindingHelper.IdOrigem);
			}
		}
	
		[Column]
		public string Operacao
		{
			get => mOperacao;
			set
			{
				if (Equals(mOperacao, value)) return;
				mOperacao = value;
				NotifyPropertyChanged(BindingHelper.Operacao);
			}
		}
	
		[Column]
		public string Situacao
		{
			get => mSituacao;
			set
			{
				if (Equals(mSituacao, value)) return;
				mSituacao = value;
				NotifyPropertyChanged(BindingHelper.Situacao);
			}
		}
	
		/// <summary>
		/// DadosOriginais is kept as a plain string with no length or format check in this class.
		/// </summary>
		[Column]
		public string DadosOriginais
		{
			get => mDadosOriginais;
			set
			{
				if (Equals(mDadosOriginais, value)) return;
				mDadosOriginais = value;
				NotifyPropertyChanged(BindingHelper.DadosOriginais);
			}
		}
	
		#region IMembers
	
		int mId;
		byte[] mTimeStamp;
		string mOrigem;
		int? mIdOrigem;
		string mOperacao;
		string mSituacao;
		string mDadosOriginais;
	
		#endregion
	}
}
