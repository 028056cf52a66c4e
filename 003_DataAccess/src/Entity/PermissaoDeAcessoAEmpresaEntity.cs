/*
 * Maps one PermissaoDeAcessoAEmpresa row to LINQ to SQL by pairing IdUsuario with IdEmpresa. Every
 * setter, the two ids included, notifies only when the value changes.
 */
using System;
using System.Data.Linq.Mapping;
using Domain.entity;

namespace DataAccess.Entity
{
	/// <summary>
	/// Maps one row of PermissaoDeAcessoAEmpresa: the user may act for the company.
	/// </summary>
	[Table(Name = "PermissaoDeAcessoAEmpresa")]
	public class PermissaoDeAcessoAEmpresaEntity : BasicEntity
	{
		/// <summary>
		/// The database assigns Id on insert, so a permission built in code holds zero until it is
		/// inserted.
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
		/// Nothing in this class prevents two rows with the same user and company pair.
		/// </summary>
		[Column]
		public int IdEmpresa
		{
			get => mIdEmpresa;
			set
			{
				if (mIdEmpresa == value) return;
				mIdEmpresa = value;
				NotifyPropertyChanged(nameof(IdEmpresa));
			}
		}

		private int mId;
		private byte[] mTimeStamp;
		private int mIdUsuario;
		private int mIdEmpresa;
	}
}
