using System.Data.Linq.Mapping;
using Domain.entity;
using hbh = Domain.helper.BindingHelper;

namespace DataAccess.Entity
{
	/// <summary>
	/// Maps one row of Processo. Id is assigned by the caller, and EventoDeProcesso rows point at
	/// it through IdProcesso.
	/// </summary>
	[Table(Name = "Processo")]
	public class ProcessoEntity : BasicEntity
	{
		[Column(IsPrimaryKey = true, IsDbGenerated = false)]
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
	
		/// <summary>
		/// Nullable, so a process can exist with no source id. Equals handles null here, so going
		/// from null to null raises no notice.
		/// </summary>
		[Column]
		public int? IdOrigem
		{
			get => mIdOrigem;
			set
			{
				if (Equals(mIdOrigem, value)) return;
				mIdOrigem = value;
				NotifyPropertyChanged(hbh.IdOrigem);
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
				NotifyPropertyChanged(hbh.Operacao);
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
				NotifyPropertyChanged(hbh.Situacao);
			}
		}
	
		/// <summary>
		/// DadosOriginais is stored apart from the other columns, so it stays as set even when
		/// Operacao or Situacao change later.
		/// </summary>
		[Column]
		public string DadosOriginais
		{
			get => mDadosOriginais;
			set
			{
				if (Equals(mDadosOriginais, value)) return;
				mDadosOriginais = value;
				NotifyPropertyChanged(hbh.DadosOriginais);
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
