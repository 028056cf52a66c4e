using System;
using System.Data.Linq.Mapping;
using Domain.entity;

namespace DataAccess.Entity
{
	/// <summary>
	/// Maps one row of PermissaoPorFuncionalidade: a profile may use one interface element (feature).
	/// </summary>
	[Table(Name = "PermissaoPorFuncionalidade")]
	public class PermissaoPorFuncionalidadeEntity : BasicEntity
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
		public int IdPerfil
		{
			get => mIdPerfil;
			set
			{
				if (mIdPerfil == value) return;
				mIdPerfil = value;
				NotifyPropertyChanged(nameof(IdPerfil));
			}
		}

		[Column]
		public int IdElementoDeInterface
		{
			get => mIdElementoDeInterface;
			set
			{
				if (mIdElementoDeInterface == value) return;
				mIdElementoDeInterface = value;
				NotifyPropertyChanged(nameof(IdElementoDeInterface));
			}
		}

		/// <summary>
		/// The save of the permission tree that gave the permission (VersaoDePermissaoPorFuncionalidade).
		/// </summary>
		[Column]
		public int? IdVersao { get; set; }

		private int mId;
		private byte[] mTimeStamp;
		private int mIdPerfil;
		private int mIdElementoDeInterface;
	}
}
