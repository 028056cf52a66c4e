/*
 * Maps rows of the CertificadoDigitalEmpresa table onto a LINQ to SQL entity that holds two
 * integer ids next to the key and the row version. Each setter does nothing when the value is
 * unchanged. Otherwise it stores the value and passes the name constant from
 * CertificadoDigitalEmpresaBasicDataTransfer to the base SendPropertyChanging. No association
 * attributes are declared, so queries must join on IdCertificadoDigital and IdEmpresa themselves.
 */
namespace DataAccess.Entity
{
	using DataTransfer.Entity;
	using System.Data.Linq;
	using System.Data.Linq.Mapping;

	[Table(Name = "CertificadoDigitalEmpresa")]
	public class CertificadoDigitalEmpresaEntity : Domain.entity.BasicEntity
	{
		private int _Id;
		private byte[] _TimeStamp;
		private int _IdCertificadoDigital;
		private int _IdEmpresa;

		/// <summary>
		/// IsDbGenerated leaves Id to the database on insert, and LINQ to SQL reads the generated
		/// key back after SubmitChanges. A new instance holds 0 until then.
		/// </summary>
		[Column(IsPrimaryKey = true, IsDbGenerated = true)]
		public override int Id
		{
			get{ return this._Id; }
			set
			{
				if ((this._Id != value))
				{
					this._Id = value;
					this.SendPropertyChanging(CertificadoDigitalEmpresaBasicDataTransfer.ID_PROPERTY_NAME);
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
					this.SendPropertyChanging(CertificadoDigitalEmpresaBasicDataTransfer.TIMESTAMP_PROPERTY_NAME);
                }
			}
		}

		[Column]
		public int IdCertificadoDigital
		{
			get{ return this._IdCertificadoDigital; }
			set
			{
				if ((this._IdCertificadoDigital != value))
				{
					this._IdCertificadoDigital = value;
					this.SendPropertyChanging(CertificadoDigitalEmpresaBasicDataTransfer.IDCERTIFICADODIGITAL_PROPERTY_NAME);
                }
			}
		}

		[Column]
		public int IdEmpresa
		{
			get{ return this._IdEmpresa; }
			set
			{
				if ((this._IdEmpresa != value))
				{
					this._IdEmpresa = value;
					this.SendPropertyChanging(CertificadoDigitalEmpresaBasicDataTransfer.IDEMPRESA_PROPERTY_NAME);
                }
			}
		}
	}
}
