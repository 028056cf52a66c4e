/*
 * Maps one TabelaDeCustosDeRecepcao row for LINQ to SQL: a name, the stock item it belongs to (by
 * id) and an active flag, plus an identity key and a version column. Setters store the value and
 * notify only when it changes.
 */
using System;
using System.Data.Linq.Mapping;
using Domain.entity;

namespace DataAccess.Entity
{
	/// <summary>
	/// Maps one row of TabelaDeCustosDeRecepcao: a table of reception costs of one stock item, whose
	/// bands (FaixaDeCustoDeRecepcao) give the cost by moisture.
	/// </summary>
	[Table(Name = "TabelaDeCustosDeRecepcao")]
	public class TabelaDeCustosDeRecepcaoEntity : BasicEntity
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
		public string Nome
		{
			get => mNome;
			set
			{
				if (String.Equals(mNome, value, StringComparison.Ordinal)) return;
				mNome = value;
				NotifyPropertyChanged(nameof(Nome));
			}
		}

		[Column]
		public int IdItemDeEstoque
		{
			get => mIdItemDeEstoque;
			set
			{
				if (mIdItemDeEstoque == value) return;
				mIdItemDeEstoque = value;
				NotifyPropertyChanged(nameof(IdItemDeEstoque));
			}
		}

		[Column]
		public bool Ativa
		{
			get => mAtiva;
			set
			{
				// Non-nullable bool column, so a new entity starts inactive (false) until this is
				// set.
				if (mAtiva == value) return;
				mAtiva = value;
				NotifyPropertyChanged(nameof(Ativa));
			}
		}

		#region IMembers

		/// <summary>
		/// These fields have no access modifier, so they are private; LINQ to SQL fills them
		/// through the properties because no Storage is named.
		/// </summary>
		int mId;
		byte[] mTimeStamp;
		string mNome;
		int mIdItemDeEstoque;
		bool mAtiva;

		#endregion
	}
}
