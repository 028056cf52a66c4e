/*
 * Maps the LogDeCertificadoDigital table onto a LINQ to SQL entity whose rows pair an
 * IdCertificadoDigital with a DataEHora value, an Operacao string, optional user and company ids,
 * and free-text NomeDoUsuario, Descricao, NomeDoComputador and EnderecoIp fields. Each setter
 * compares the old and new values. Only when they differ does it store the value and report the
 * name constant from LogDeCertificadoDigitalBasicDataTransfer through SendPropertyChanging.
 * IdCertificadoDigital and DataEHora are non-nullable, while IdUsuario and IdEmpresa are nullable,
 * so a row can be saved without a user or company id.
 */
namespace DataAccess.Entity
{
	using DataTransfer.Entity;
	using System.Data.Linq;
	using System.Data.Linq.Mapping;
	using System;

	[Table(Name = "LogDeCertificadoDigital")]
	public class LogDeCertificadoDigitalEntity : Domain.entity.BasicEntity
	{
		private int _Id;
		private byte[] _TimeStamp;
		private int _IdCertificadoDigital;
		private DateTime _DataEHora;
		private int? _IdUsuario;
		private string _NomeDoUsuario;
		private string _Operacao;
		private int? _IdEmpresa;
		private string _Descricao;
		private string _NomeDoComputador;
		private string _EnderecoIp;

		[Column(IsPrimaryKey = true, IsDbGenerated = true)]
		public override int Id
		{
			get{ return this._Id; }
			set
			{
				if ((this._Id != value))
				{
					this._Id = value;
					this.SendPropertyChanging(LogDeCertificadoDigitalBasicDataTransfer.ID_PROPERTY_NAME);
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
					this.SendPropertyChanging(LogDeCertificadoDigitalBasicDataTransfer.TIMESTAMP_PROPERTY_NAME);
                }
			}
		}

		/// <summary>
		/// No association attribute is declared, so this is a plain integer. Nothing here checks
		/// that it refers to an existing row.
		/// </summary>
		[Column]
		public int IdCertificadoDigital
		{
			get{ return this._IdCertificadoDigital; }
			set
			{
				if ((this._IdCertificadoDigital != value))
				{
					this._IdCertificadoDigital = value;
					this.SendPropertyChanging(LogDeCertificadoDigitalBasicDataTransfer.IDCERTIFICADODIGITAL_PROPERTY_NAME);
                }
			}
		}

		/// <summary>
		/// If it is never assigned, DataEHora inserts as DateTime.MinValue. DateTime.Equals in the
		/// setter ignores Kind, so reassigning the same ticks as Utc is not a change.
		/// </summary>
		[Column]
		public DateTime DataEHora
		{
			get{ return this._DataEHora; }
			set
			{
				if ((DateTime.Equals(this._DataEHora, value) == false))
				{
					this._DataEHora = value;
					this.SendPropertyChanging(LogDeCertificadoDigitalBasicDataTransfer.DATAEHORA_PROPERTY_NAME);
                }
			}
		}

		[Column]
		public int? IdUsuario
		{
			get{ return this._IdUsuario; }
			set
			{
				// Lifted comparison: null to null is no change, but null to 5 or 5 to null is
				// reported.
				if ((this._IdUsuario != value))
				{
					this._IdUsuario = value;
					this.SendPropertyChanging(LogDeCertificadoDigitalBasicDataTransfer.IDUSUARIO_PROPERTY_NAME);
                }
			}
		}

		[Column]
		public string NomeDoUsuario
		{
			get{ return this._NomeDoUsuario; }
			set
			{
				if ((string.Equals(this._NomeDoUsuario, value) == false))
				{
					this._NomeDoUsuario = value;
					this.SendPropertyChanging(LogDeCertificadoDigitalBasicDataTransfer.NOMEDOUSUARIO_PROPERTY_NAME);
                }
			}
		}

		[Column]
		public string Operacao
		{
			get{ return this._Operacao; }
			set
			{
				// Operacao is an unconstrained string, and string.Equals makes the comparison
				// ordinal and case-sensitive.
				if ((string.Equals(this._Operacao, value) == false))
				{
					this._Operacao = value;
					this.SendPropertyChanging(LogDeCertificadoDigitalBasicDataTransfer.OPERACAO_PROPERTY_NAME);
                }
			}
		}

		[Column]
		public int? IdEmpresa
		{
			get{ return this._IdEmpresa; }
			set
			{
				if ((this._IdEmpresa != value))
				{
					this._IdEmpresa = value;
					this.SendPropertyChanging(LogDeCertificadoDigitalBasicDataTransfer.IDEMPRESA_PROPERTY_NAME);
                }
			}
		}

		[Column]
		public string Descricao
		{
			get{ return this._Descricao; }
			set
			{
				if ((string.Equals(this._Descricao, value) == false))
				{
					this._Descricao = value;
					this.SendPropertyChanging(LogDeCertificadoDigitalBasicDataTransfer.DESCRICAO_PROPERTY_NAME);
                }
			}
		}

		[Column]
		public string NomeDoComputador
		{
			get{ return this._NomeDoComputador; }
			set
			{
				if ((string.Equals(this._NomeDoComputador, value) == false))
				{
					this._NomeDoComputador = value;
					this.SendPropertyChanging(LogDeCertificadoDigitalBasicDataTransfer.NOMEDOCOMPUTADOR_PROPERTY_NAME);
                }
			}
		}

		[Column]
		public string EnderecoIp
		{
			get{ return this._EnderecoIp; }
			set
			{
				// EnderecoIp is kept as a string with no format check, so any text, or null, is
				// stored as given.
				if ((string.Equals(this._EnderecoIp, value) == false))
				{
					this._EnderecoIp = value;
					this.SendPropertyChanging(LogDeCertificadoDigitalBasicDataTransfer.ENDERECOIP_PROPERTY_NAME);
                }
			}
		}
	}
}
