/*
 * Maps the ContaDaDemonstracaoDeFluxoDeCaixa table onto a LINQ to SQL entity with a Nome string
 * and an integer IdGrupo, beside the generated key and row version. Setters report real changes
 * only, passing the constant from ContaDaDemonstracaoDeFluxoDeCaixaBasicDataTransfer to
 * SendPropertyChanging.
 */
namespace DataAccess.Entity
{
	using DataTransfer.Entity;
	using System.Data.Linq;
	using System.Data.Linq.Mapping;
	using System;

	[Table(Name = "ContaDaDemonstracaoDeFluxoDeCaixa")]
	public class ContaDaDemonstracaoDeFluxoDeCaixaEntity : Domain.entity.BasicEntity
	{
		private int _Id;
		private byte[] _TimeStamp;
		private int _IdGrupo;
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
					this.SendPropertyChanging(ContaDaDemonstracaoDeFluxoDeCaixaBasicDataTransfer.ID_PROPERTY_NAME);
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
					this.SendPropertyChanging(ContaDaDemonstracaoDeFluxoDeCaixaBasicDataTransfer.TIMESTAMP_PROPERTY_NAME);
                }
			}
		}

		/// <summary>
		/// IdGrupo is a plain non-nullable int with no association attribute. A new row inserts 0
		/// unless it is assigned, and no related entity is loaded through it.
		/// </summary>
		[Column]
		public int IdGrupo
		{
			get{ return this._IdGrupo; }
			set
			{
				if ((this._IdGrupo != value))
				{
					this._IdGrupo = value;
					this.SendPropertyChanging(ContaDaDemonstracaoDeFluxoDeCaixaBasicDataTransfer.IDGRUPO_PROPERTY_NAME);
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
					this.SendPropertyChanging(ContaDaDemonstracaoDeFluxoDeCaixaBasicDataTransfer.NOME_PROPERTY_NAME);
                }
			}
		}
	}
}
