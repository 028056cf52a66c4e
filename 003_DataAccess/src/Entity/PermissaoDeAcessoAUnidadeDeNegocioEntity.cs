/*
 * Maps one PermissaoDeAcessoAUnidadeDeNegocio row to LINQ to SQL by pairing IdUsuario with
 * IdUnidadeDeNegocio, and each setter notifies only on a change.
 */
using System.Data.Linq.Mapping;
using Domain.entity;

namespace DataAccess.Entity
{
	/// <summary>
	/// Maps one row of PermissaoDeAcessoAUnidadeDeNegocio: the user may act for the business unit.
	/// </summary>
	[Table(Name = "PermissaoDeAcessoAUnidadeDeNegocio")]
	public class PermissaoDeAcessoAUnidadeDeNegocioEntity : BasicEntity
	{
		/// <summary>
		/// The database generates this key on insert, and LINQ to SQL writes it back into this
		/// property.
		/// </summary>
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
		public int IdUsuario
		{
			get => mIdUsuario;
			set
			{
				if (mIdUsuario == value) return;
				mIdUsuario = value;
				NotifyPropertyChanged(nameof(IdUsuario));
			}
		}

		/// <summary>
		/// Nothing in this class prevents duplicate user and business-unit pairs or a zero id.
		/// </summary>
		[Column]
		public int IdUnidadeDeNegocio
		{
			get => mIdUnidadeDeNegocio;
			set
			{
				if (mIdUnidadeDeNegocio == value) return;
				mIdUnidadeDeNegocio = value;
				NotifyPropertyChanged(nameof(IdUnidadeDeNegocio));
			}
		}

		#region IMembers

		/// <summary>
		/// These fields have no access modifier, so they are private, the C# default for class
		/// members.
		/// </summary>
		int mId;
		byte[] mTimeStamp;
		int mIdUsuario;
		int mIdUnidadeDeNegocio;

		#endregion
	}
}
