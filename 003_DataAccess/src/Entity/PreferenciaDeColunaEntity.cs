/*
 * Holds one user's visibility choice for one column of one view as a LINQ to SQL row, naming the
 * user by IdUsuario and the view and column by their string names; only Id is the mapped primary
 * key. Each setter returns early on an equal value and otherwise calls the inherited
 * NotifyPropertyChanged.
 */
using System;
using System.Data.Linq.Mapping;
using Domain.entity;

namespace DataAccess.Entity
{
	/// <summary>
	/// Maps one row of PreferenciaDeColuna: whether a user sees a column of a view.
	/// </summary>
	[Table(Name = "PreferenciaDeColuna")]
	public class PreferenciaDeColunaEntity : BasicEntity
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
				// Byte arrays are compared by reference, so a new array with the same bytes still
				// notifies.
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

		[Column]
		public string NomeDaView
		{
			get => mNomeDaView;
			set
			{
				// View and column names are compared ordinally, so a name that differs only in
				// letter case counts as a change.
				if (String.Equals(mNomeDaView, value, StringComparison.Ordinal)) return;
				mNomeDaView = value;
				NotifyPropertyChanged(nameof(NomeDaView));
			}
		}

		[Column]
		public string NomeDaColuna
		{
			get => mNomeDaColuna;
			set
			{
				if (String.Equals(mNomeDaColuna, value, StringComparison.Ordinal)) return;
				mNomeDaColuna = value;
				NotifyPropertyChanged(nameof(NomeDaColuna));
			}
		}

		[Column]
		public bool IsVisivel
		{
			get => mIsVisivel;
			set
			{
				if (mIsVisivel == value) return;
				mIsVisivel = value;
				NotifyPropertyChanged(nameof(IsVisivel));
			}
		}

		private int mId;
		private byte[] mTimeStamp;
		private int mIdUsuario;
		private string mNomeDaView;
		private string mNomeDaColuna;
		private bool mIsVisivel;
	}
}
