/*
 * Maps a row of the ServicoNBS table for LINQ to SQL, with the same pattern as EventoDFeEntity:
 * each setter stores the value and calls __n07f2e0d28ba9804aacadc75f with its PropertyNames
 * constant only when the value actually changes. Three columns are nullable ints, so the database
 * may hold NULL for them.
 */
using System.Data.Linq.Mapping;
using Domain.entity;

namespace DataAccess.Entity
{
	[Table(Name = "ServicoNBS")]
	public class ServicoNbsEntity : BasicEntity
	{
		private int _Id;

		private byte[] _TimeStamp;

		private string _Codigo;

		private string _Nome;

		private string _IndOp;

		private int? _IdSituacaoTributaria;

		private int? _IdClasseTributaria;

		private int? _IdServicoISS;

		/// <summary>
		/// Generated by the database on insert; a new entity holds 0 until the key is read back.
		/// </summary>
		[Column(IsPrimaryKey = true, IsDbGenerated = true)]
		public override int Id
		{
			get
			{
				return _Id;
			}
			set
			{
				if (_Id != value)
				{
					_Id = value;
					__n07f2e0d28ba9804aacadc75f(PropertyNames.Id);
				}
			}
		}

		[Column(IsVersion = true)]
		public override byte[] TimeStamp
		{
			get
			{
				return _TimeStamp;
			}
			set
			{
				// Reference comparison: an array with equal content from another read still counts
				// as a change.
				if (!object.Equals(_TimeStamp, value))
				{
					_TimeStamp = value;
					__n07f2e0d28ba9804aacadc75f(PropertyNames.TimeStamp);
				}
			}
		}

		[Column]
		public string Codigo
		{
			get
			{
				return _Codigo;
			}
			set
			{
				// Ordinal, case-sensitive comparison, so a value differing only in letter case is
				// stored.
				if (!string.Equals(_Codigo, value, System.StringComparison.Ordinal))
				{
					_Codigo = value;
					__n07f2e0d28ba9804aacadc75f(PropertyNames.Codigo);
				}
			}
		}

		[Column]
		public string Nome
		{
			get
			{
				return _Nome;
			}
			set
			{
				if (!string.Equals(_Nome, value, System.StringComparison.Ordinal))
				{
					_Nome = value;
					__n07f2e0d28ba9804aacadc75f(PropertyNames.Nome);
				}
			}
		}

		[Column]
		public string IndOp
		{
			get
			{
				return _IndOp;
			}
			set
			{
				if (!string.Equals(_IndOp, value, System.StringComparison.Ordinal))
				{
					_IndOp = value;
					__n07f2e0d28ba9804aacadc75f(PropertyNames.IndOp);
				}
			}
		}

		[Column]
		public int? IdSituacaoTributaria
		{
			get
			{
				return _IdSituacaoTributaria;
			}
			set
			{
				// Equals is called on the Nullable struct, so it works when the field is null:
				// null versus null is equal, null versus 5 is not, and 5 versus 5 skips the call.
				if (!_IdSituacaoTributaria.Equals(value))
				{
					_IdSituacaoTributaria = value;
					__n07f2e0d28ba9804aacadc75f(PropertyNames.IdSituacaoTributaria);
				}
			}
		}

		[Column]
		public int? IdClasseTributaria
		{
			get
			{
				return _IdClasseTributaria;
			}
			set
			{
				if (!_IdClasseTributaria.Equals(value))
				{
					_IdClasseTributaria = value;
					__n07f2e0d28ba9804aacadc75f(PropertyNames.IdClasseTributaria);
				}
			}
		}

		[Column]
		public int? IdServicoISS
		{
			get
			{
				return _IdServicoISS;
			}
			set
			{
				if (!_IdServicoISS.Equals(value))
				{
					_IdServicoISS = value;
					__n07f2e0d28ba9804aacadc75f(PropertyNames.IdServicoISS);
				}
			}
		}
	}
}
