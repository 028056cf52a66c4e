/*
 * Maps the ContaDeEmail table onto a LINQ to SQL entity with Descricao, ServidorSMTP, Porta,
 * Dominio, Usuario, Senha, IsSslHabilitado, Token and EmailParaResposta, plus the generated key
 * and row version. Each setter compares the incoming value with the stored one. Only on a
 * difference does it store the value and report the ContaDeEmailBasicDataTransfer name constant
 * through SendPropertyChanging. Values are kept exactly as assigned, with no validation or
 * transformation in the entity.
 */
namespace DataAccess.Entity
{
	using DataTransfer.Entity;
	using System.Data.Linq;
	using System.Data.Linq.Mapping;
	using System;

	[Table(Name = "ContaDeEmail")]
	public class ContaDeEmailEntity : Domain.entity.BasicEntity
	{
		private int _Id;
		private byte[] _TimeStamp;
		private string _Descricao;
		private string _ServidorSMTP;
		private int _Porta;
		private string _Dominio;
		private string _Usuario;
		private string _Senha;
		private bool _IsSslHabilitado;
		private string _Token;
		private string _EmailParaResposta;

		/// <summary>
		/// Generated by the database on insert and read back by LINQ to SQL after SubmitChanges. A
		/// new instance holds 0 until then.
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
					this.SendPropertyChanging(ContaDeEmailBasicDataTransfer.ID_PROPERTY_NAME);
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
					this.SendPropertyChanging(ContaDeEmailBasicDataTransfer.TIMESTAMP_PROPERTY_NAME);
                }
			}
		}

		[Column]
		public string Descricao
		{
			get{ return this._Descricao; }
			set
			{
				// string.Equals is ordinal here, so values that differ only in letter case are
				// treated as different and reported.
				if ((string.Equals(this._Descricao, value) == false))
				{
					this._Descricao = value;
					this.SendPropertyChanging(ContaDeEmailBasicDataTransfer.DESCRICAO_PROPERTY_NAME);
                }
			}
		}

		[Column]
		public string ServidorSMTP
		{
			get{ return this._ServidorSMTP; }
			set
			{
				if ((string.Equals(this._ServidorSMTP, value) == false))
				{
					this._ServidorSMTP = value;
					this.SendPropertyChanging(ContaDeEmailBasicDataTransfer.SERVIDORSMTP_PROPERTY_NAME);
                }
			}
		}

		/// <summary>
		/// Porta is a non-nullable int with no range check here. Any integer, including 0 or a
		/// negative number, is stored and saved as given.
		/// </summary>
		[Column]
		public int Porta
		{
			get{ return this._Porta; }
			set
			{
				if ((this._Porta != value))
				{
					this._Porta = value;
					this.SendPropertyChanging(ContaDeEmailBasicDataTransfer.PORTA_PROPERTY_NAME);
                }
			}
		}

		[Column]
		public string Dominio
		{
			get{ return this._Dominio; }
			set
			{
				if ((string.Equals(this._Dominio, value) == false))
				{
					this._Dominio = value;
					this.SendPropertyChanging(ContaDeEmailBasicDataTransfer.DOMINIO_PROPERTY_NAME);
                }
			}
		}

		[Column]
		public string Usuario
		{
			get{ return this._Usuario; }
			set
			{
				if ((string.Equals(this._Usuario, value) == false))
				{
					this._Usuario = value;
					this.SendPropertyChanging(ContaDeEmailBasicDataTransfer.USUARIO_PROPERTY_NAME);
                }
			}
		}

		[Column]
		public string Senha
		{
			get{ return this._Senha; }
			set
			{
				if ((string.Equals(this._Senha, value) == false))
				{
					this._Senha = value;
					this.SendPropertyChanging(ContaDeEmailBasicDataTransfer.SENHA_PROPERTY_NAME);
                }
			}
		}

		/// <summary>
		/// The flag is exposed as bool but mapped to a smallint column, so LINQ to SQL converts
		/// between the two types when reading and writing.
		/// </summary>
		[Column(DbType = "smallint")]
		public bool IsSslHabilitado
		{
			get{ return this._IsSslHabilitado; }
			set
			{
				if ((this._IsSslHabilitado != value))
				{
					this._IsSslHabilitado = value;
					this.SendPropertyChanging(ContaDeEmailBasicDataTransfer.ISSSLHABILITADO_PROPERTY_NAME);
                }
			}
		}

		[Column]
		public string Token
		{
			get{ return this._Token; }
			set
			{
				if ((string.Equals(this._Token, value) == false))
				{
					this._Token = value;
					this.SendPropertyChanging(ContaDeEmailBasicDataTransfer.TOKEN_PROPERTY_NAME);
                }
			}
		}

		[Column]
		public string EmailParaResposta
		{
			get{ return this._EmailParaResposta; }
			set
			{
				if ((string.Equals(this._EmailParaResposta, value) == false))
				{
					this._EmailParaResposta = value;
					this.SendPropertyChanging(ContaDeEmailBasicDataTransfer.EMAILPARARESPOSTA_PROPERTY_NAME);
                }
			}
		}
	}
}
