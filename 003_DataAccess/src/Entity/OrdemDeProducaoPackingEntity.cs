/*
 * Maps rows of OrdemDeProducaoPacking for LINQ to SQL. Each property has a change-checked setter
 * that calls NotifyPropertyChanged only when the value differs. Id is generated by the database on
 * insert, and TimeStamp is the row version LINQ to SQL checks on updates and deletes. The backing
 * fields are declared after the properties, which is legal C#.
 */
using System;
using System.Data.Linq.Mapping;
using Domain.entity;

namespace DataAccess.Entity
{
	/// <summary>
	/// Maps one row of OrdemDeProducaoPacking, a packing production order.
	/// </summary>
	[Table(Name = "OrdemDeProducaoPacking")]
	public class OrdemDeProducaoPackingEntity : BasicEntity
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

		/// <summary>
		/// object.Equals on arrays compares references, so a new array with the same bytes still
		/// notifies.
		/// </summary>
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

		/// <summary>
		/// Optional references are nullable ints, and null is written as NULL. Equals(null, null)
		/// is true, so clearing an already-null value does nothing.
		/// </summary>
		[Column]
		public int? IdPackingHouse
		{
			get => mIdPackingHouse;
			set
			{
				if (Equals(mIdPackingHouse, value)) return;
				mIdPackingHouse = value;
				NotifyPropertyChanged(nameof(IdPackingHouse));
			}
		}

		/// <summary>
		/// The two origin slots are independent. Nothing here requires the first slot to be filled
		/// before the second, and nothing stops both from holding the same id.
		/// </summary>
		[Column]
		public int? IdLavouraDeOrigem1
		{
			get => mIdLavouraDeOrigem1;
			set
			{
				if (Equals(mIdLavouraDeOrigem1, value)) return;
				mIdLavouraDeOrigem1 = value;
				NotifyPropertyChanged(nameof(IdLavouraDeOrigem1));
			}
		}

		[Column]
		public int? IdLavouraDeOrigem2
		{
			get => mIdLavouraDeOrigem2;
			set
			{
				if (Equals(mIdLavouraDeOrigem2, value)) return;
				mIdLavouraDeOrigem2 = value;
				NotifyPropertyChanged(nameof(IdLavouraDeOrigem2));
			}
		}

		[Column]
		public int? IdCliente
		{
			get => mIdCliente;
			set
			{
				if (Equals(mIdCliente, value)) return;
				mIdCliente = value;
				NotifyPropertyChanged(nameof(IdCliente));
			}
		}

		[Column]
		public int? IdProduto
		{
			get => mIdProduto;
			set
			{
				if (Equals(mIdProduto, value)) return;
				mIdProduto = value;
				NotifyPropertyChanged(nameof(IdProduto));
			}
		}

		/// <summary>
		/// The three slots are separate columns with no ordering or uniqueness rule between them.
		/// </summary>
		[Column]
		public int? IdFichaTecnica1
		{
			get => mIdFichaTecnica1;
			set
			{
				if (Equals(mIdFichaTecnica1, value)) return;
				mIdFichaTecnica1 = value;
				NotifyPropertyChanged(nameof(IdFichaTecnica1));
			}
		}

		[Column]
		public int? IdFichaTecnica2
		{
			get => mIdFichaTecnica2;
			set
			{
				if (Equals(mIdFichaTecnica2, value)) return;
				mIdFichaTecnica2 = value;
				NotifyPropertyChanged(nameof(IdFichaTecnica2));
			}
		}

		[Column]
		public int? IdFichaTecnica3
		{
			get => mIdFichaTecnica3;
			set
			{
				if (Equals(mIdFichaTecnica3, value)) return;
				mIdFichaTecnica3 = value;
				NotifyPropertyChanged(nameof(IdFichaTecnica3));
			}
		}

		[Column]
		public int? IdImportador
		{
			get => mIdImportador;
			set
			{
				if (Equals(mIdImportador, value)) return;
				mIdImportador = value;
				NotifyPropertyChanged(nameof(IdImportador));
			}
		}

		[Column]
		public string NomeImportador
		{
			get => mNomeImportador;
			set
			{
				if (String.Equals(mNomeImportador, value, StringComparison.Ordinal)) return;
				mNomeImportador = value;
				NotifyPropertyChanged(nameof(NomeImportador));
			}
		}

		/// <summary>
		/// Unlike the other ids, this one is a non-nullable int. It reads 0 until it is set, and it
		/// is never written as NULL.
		/// </summary>
		[Column]
		public int IdLocalDeArmazenagemEmbalagens
		{
			get => mIdLocalDeArmazenagemEmbalagens;
			set
			{
				if (mIdLocalDeArmazenagemEmbalagens == value) return;
				mIdLocalDeArmazenagemEmbalagens = value;
				NotifyPropertyChanged(nameof(IdLocalDeArmazenagemEmbalagens));
			}
		}

		/// <summary>
		/// Uses object.Equals on a non-nullable DateTime, which boxes both values and compares
		/// ticks while ignoring Kind.
		/// </summary>
		[Column]
		public DateTime DataDeLancamento
		{
			get => mDataDeLancamento;
			set
			{
				if (Equals(mDataDeLancamento, value)) return;
				mDataDeLancamento = value;
				NotifyPropertyChanged(nameof(DataDeLancamento));
			}
		}

		private int mId;
		private byte[] mTimeStamp;
		private int? mIdPackingHouse;
		private int? mIdLavouraDeOrigem1;
		private int? mIdLavouraDeOrigem2;
		private int? mIdCliente;
		private int? mIdProduto;
		private int? mIdFichaTecnica1;
		private int? mIdFichaTecnica2;
		private int? mIdFichaTecnica3;
		private int? mIdImportador;
		private string mNomeImportador;
		private int mIdLocalDeArmazenagemEmbalagens;
		private DateTime mDataDeLancamento;
	}
}
