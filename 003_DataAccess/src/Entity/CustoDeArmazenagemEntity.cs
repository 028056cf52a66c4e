/*
 * Maps a CustoDeArmazenagem row for LINQ to SQL. It holds the period key (location, stock item,
 * year, month, fortnight), the quantity figures and the two resulting costs. Quantities are whole
 * ints and the costs are decimals, and the class computes none of them; each is stored exactly as
 * a caller sets it. Every setter returns when the value is unchanged and otherwise updates the
 * field and calls NotifyPropertyChanged.
 */
using System.Data.Linq.Mapping;
using Domain.entity;

namespace DataAccess.Entity
{
	/// <summary>
	/// Maps one row of CustoDeArmazenagem: the storage costs of one stock item at one storage
	/// location in one fortnight (Ano, Mes, NumeroDaQuinzena 1 or 2), with the quantities they
	/// were calculated from; IdFaturavel is set once the fortnight is sent to billing.
	/// </summary>
	[Table(Name = "CustoDeArmazenagem")]
	public class CustoDeArmazenagemEntity : BasicEntity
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
		public int IdLocalDeArmazenagem
		{
			get => mIdLocalDeArmazenagem;
			set
			{
				if (mIdLocalDeArmazenagem == value) return;
				mIdLocalDeArmazenagem = value;
				NotifyPropertyChanged(nameof(IdLocalDeArmazenagem));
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
		public int Ano
		{
			get => mAno;
			set
			{
				if (mAno == value) return;
				mAno = value;
				NotifyPropertyChanged(nameof(Ano));
			}
		}

		/// <summary>
		/// Mes is a plain int, and no check in this class keeps it within 1 to 12.
		/// </summary>
		[Column]
		public int Mes
		{
			get => mMes;
			set
			{
				if (mMes == value) return;
				mMes = value;
				NotifyPropertyChanged(nameof(Mes));
			}
		}

		/// <summary>
		/// NumeroDaQuinzena is not validated here either, so a value other than 1 or 2 is stored as
		/// given.
		/// </summary>
		[Column]
		public int NumeroDaQuinzena
		{
			get => mNumeroDaQuinzena;
			set
			{
				if (mNumeroDaQuinzena == value) return;
				mNumeroDaQuinzena = value;
				NotifyPropertyChanged(nameof(NumeroDaQuinzena));
			}
		}

		/// <summary>
		/// Entradas, Saidas, Estoque and BaseDeCalculo are ints and hold whole quantities only; a
		/// fractional amount cannot be represented.
		/// </summary>
		[Column]
		public int Entradas
		{
			get => mEntradas;
			set
			{
				if (mEntradas == value) return;
				mEntradas = value;
				NotifyPropertyChanged(nameof(Entradas));
			}
		}

		[Column]
		public int Saidas
		{
			get => mSaidas;
			set
			{
				if (mSaidas == value) return;
				mSaidas = value;
				NotifyPropertyChanged(nameof(Saidas));
			}
		}

		[Column]
		public int Estoque
		{
			get => mEstoque;
			set
			{
				if (mEstoque == value) return;
				mEstoque = value;
				NotifyPropertyChanged(nameof(Estoque));
			}
		}

		[Column]
		public int BaseDeCalculo
		{
			get => mBaseDeCalculo;
			set
			{
				if (mBaseDeCalculo == value) return;
				mBaseDeCalculo = value;
				NotifyPropertyChanged(nameof(BaseDeCalculo));
			}
		}

		/// <summary>
		/// QuebraTecnica and the two Retencao fields are also ints, set independently of the
		/// decimal costs below.
		/// </summary>
		[Column]
		public int QuebraTecnica
		{
			get => mQuebraTecnica;
			set
			{
				if (mQuebraTecnica == value) return;
				mQuebraTecnica = value;
				NotifyPropertyChanged(nameof(QuebraTecnica));
			}
		}

		[Column]
		public int RetencaoRecepcao
		{
			get => mRetencaoRecepcao;
			set
			{
				if (mRetencaoRecepcao == value) return;
				mRetencaoRecepcao = value;
				NotifyPropertyChanged(nameof(RetencaoRecepcao));
			}
		}

		[Column]
		public int RetencaoArmazenagem
		{
			get => mRetencaoArmazenagem;
			set
			{
				if (mRetencaoArmazenagem == value) return;
				mRetencaoArmazenagem = value;
				NotifyPropertyChanged(nameof(RetencaoArmazenagem));
			}
		}

		/// <summary>
		/// CustoRecepcao and CustoArmazenagem are decimals whose equality ignores scale, so
		/// replacing 12.5 with 12.50 does not notify.
		/// </summary>
		[Column]
		public decimal CustoRecepcao
		{
			get => mCustoRecepcao;
			set
			{
				if (mCustoRecepcao == value) return;
				mCustoRecepcao = value;
				NotifyPropertyChanged(nameof(CustoRecepcao));
			}
		}

		[Column]
		public decimal CustoArmazenagem
		{
			get => mCustoArmazenagem;
			set
			{
				if (mCustoArmazenagem == value) return;
				mCustoArmazenagem = value;
				NotifyPropertyChanged(nameof(CustoArmazenagem));
			}
		}

		[Column]
		public int? IdFaturavel
		{
			get => mIdFaturavel;
			set
			{
				// Lifted comparison: setting IdFaturavel from null to an id, or back to null, is a
				// change and notifies.
				if (mIdFaturavel == value) return;
				mIdFaturavel = value;
				NotifyPropertyChanged(nameof(IdFaturavel));
			}
		}

		#region IMembers

		/// <summary>
		/// Fields without an access modifier are private by default in C#.
		/// </summary>
		int mId;
		byte[] mTimeStamp;
		int mIdLocalDeArmazenagem;
		int mIdItemDeEstoque;
		int mAno;
		int mMes;
		int mNumeroDaQuinzena;
		int mEntradas;
		int mSaidas;
		int mEstoque;
		int mBaseDeCalculo;
		int mQuebraTecnica;
		int mRetencaoRecepcao;
		int mRetencaoArmazenagem;
		decimal mCustoRecepcao;
		decimal mCustoArmazenagem;
		int? mIdFaturavel;

		#endregion
	}
}
