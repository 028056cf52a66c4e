/*
 * Maps the GrupoDaDemonstracaoDeFluxoDeCaixa table onto a LINQ to SQL entity with only a Nome
 * besides the generated Id and the TimeStamp row version. Each setter stores a value and reports
 * it through SendPropertyChanging only when it differs from the current one.
 */
namespace DataAccess.Entity
{
	using DataTransfer.Entity;
	using System.Data.Linq;
	using System.Data.Linq.Mapping;
	using System;

	[Table(Name = "GrupoDaDemonstracaoDeFluxoDeCaixa")]
	public class GrupoDaDemonstracaoDeFluxoDeCaixaEntity : Domain.entity.BasicEntity
	{
		private int _Id;
		private byte[] _TimeStamp;
		private string _Nome;

		[Column(IsPrimaryKey = true, IsDbGenerated = true)]
		public override int Id
		{
			get{ return this._Id; }
			set
			{
				if ((this._Id != value))
				{
					this._Id = value;
					this.SendPropertyChanging(GrupoDaDemonstracaoDeFluxoDeCaixaBasicDataTransfer.ID_PROPERTY_NAME);
                }
			}
		}

		/// <summary>
		/// LINQ to SQL checks this version column on update and delete. When two contexts save the
		/// same row, the second save raises a conflict.
		/// </summary>
		[Column(IsVersion = true)]
		public override byte[] TimeStamp
		{
			get{ return this._TimeStamp; }
			set
			{
				if ((Equals(this._TimeStamp, value) == false))
				{
					this._TimeStamp = value;
					this.SendPropertyChanging(GrupoDaDemonstracaoDeFluxoDeCaixaBasicDataTransfer.TIMESTAMP_PROPERTY_NAME);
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
					this.SendPropertyChanging(GrupoDaDemonstracaoDeFluxoDeCaixaBasicDataTransfer.NOME_PROPERTY_NAME);
                }
			}
		}
	}
}
