/*
 * LINQ to SQL mapping of a packer row: its name, owning packing house and optional employee link.
 * Each setter changes its backing field and raises PropertyChanged only when the value really
 * differs. Id comes from the database on insert, and TimeStamp serves the update concurrency
 * check.
 */
using System;
using System.Data.Linq.Mapping;
using Domain.entity;

namespace DataAccess.Entity
{
	/// <summary>
	/// Maps one row of Embaladeira, a packer of a packing house. IdFuncionario is null for an
	/// outsourced packer.
	/// </summary>
	[Table(Name = "Embaladeira")]
	public class EmbaladeiraEntity : BasicEntity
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
		public int IdPackingHouse
		{
			get => mIdPackingHouse;
			set
			{
				if (mIdPackingHouse == value) return;
				mIdPackingHouse = value;
				NotifyPropertyChanged(nameof(IdPackingHouse));
			}
		}

		[Column]
		public int? IdFuncionario
		{
			get => mIdFuncionario;
			set
			{
				// Equals boxes both int? values, so null against null counts as equal and no
				// notification fires, while null against any number fires one.
				if (Equals(mIdFuncionario, value)) return;
				mIdFuncionario = value;
				NotifyPropertyChanged(nameof(IdFuncionario));
			}
		}

		private int mId;
		private byte[] mTimeStamp;
		private string mNome;
		private int mIdPackingHouse;
		private int? mIdFuncionario;
	}
}
