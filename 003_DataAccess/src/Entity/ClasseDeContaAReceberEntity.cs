/*
 * Maps the ClasseDeContaAReceber table onto a LINQ to SQL entity with a Nome string and two
 * nullable integer columns, DiasInicial and DiasFinal, besides the generated key and row version.
 * Each setter returns without effect when the value is unchanged. Otherwise it stores the value
 * and reports the name constant from ClasseDeContaAReceberBasicDataTransfer through
 * SendPropertyChanging. Nothing here relates DiasInicial to DiasFinal, so no ordering between them
 * is enforced.
 */
namespace DataAccess.Entity
{
	using DataTransfer.Entity;
	using System.Data.Linq;
	using System.Data.Linq.Mapping;
	using System;

	[Table(Name = "ClasseDeContaAReceber")]
	public class ClasseDeContaAReceberEntity : Domain.entity.BasicEntity
	{
		private int _Id;
		private byte[] _TimeStamp;
		private string _Nome;
		private int? _DiasInicial;
		private int? _DiasFinal;

		[Column(IsPrimaryKey = true, IsDbGenerated = true)]
		public override int Id
		{
			get{ return this._Id; }
			set
			{
				if ((this._Id != value))
				{
					this._Id = value;
					this.SendPropertyChanging(ClasseDeContaAReceberBasicDataTransfer.ID_PROPERTY_NAME);
                }
			}
		}

		[Column(IsVersion = true)]
		public override byte[] TimeStamp
		{
			get{ return this._TimeStamp; }
			set
			{
				if ((Equals(this._TimeStamp, value) == false))
				{
					this._TimeStamp = value;
					this.SendPropertyChanging(ClasseDeContaAReceberBasicDataTransfer.TIMESTAMP_PROPERTY_NAME);
                }
			}
		}

		[Column]
		public string Nome
		{
			get{ return this._Nome; }
			set
			{
				if ((string.Equals(this._Nome, value) == false))
				{
					this._Nome = value;
					this.SendPropertyChanging(ClasseDeContaAReceberBasicDataTransfer.NOME_PROPERTY_NAME);
                }
			}
		}

		/// <summary>
		/// CanBeNull lets the column hold NULL. The lifted != in the setter treats null and 0 as
		/// different, so moving from null to 0 is reported as a change.
		/// </summary>
		[Column(CanBeNull = true)]
		public int? DiasInicial
		{
			get{ return this._DiasInicial; }
			set
			{
				if ((this._DiasInicial != value))
				{
					this._DiasInicial = value;
					this.SendPropertyChanging(ClasseDeContaAReceberBasicDataTransfer.DIASINICIAL_PROPERTY_NAME);
                }
			}
		}

		[Column(CanBeNull = true)]
		public int? DiasFinal
		{
			get{ return this._DiasFinal; }
			set
			{
				if ((this._DiasFinal != value))
				{
					this._DiasFinal = value;
					this.SendPropertyChanging(ClasseDeContaAReceberBasicDataTransfer.DIASFINAL_PROPERTY_NAME);
                }
			}
		}
	}
}
