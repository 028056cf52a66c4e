/*
 * Maps the CertificadoDigital table onto a LINQ to SQL entity with text columns such as
 * CnpjCpfTitular, NomeDoTitular and Emissor, the ValidoDe/ValidoAte dates, three varbinary(max)
 * blobs, and inclusion and exclusion audit columns. Each setter skips the write when the new value
 * compares equal to the stored one. Otherwise it stores the value and passes the matching name
 * constant from CertificadoDigitalBasicDataTransfer to the base SendPropertyChanging. The
 * TimeStamp version column drives optimistic concurrency, and the three blob columns are kept out
 * of conflict checks. DataDeExclusao and IdUsuarioExclusao are nullable, so a row can exist with
 * no exclusion recorded.
 */
namespace DataAccess.Entity
{
	using DataTransfer.Entity;
	using System.Data.Linq;
	using System.Data.Linq.Mapping;
	using System;

	[Table(Name = "CertificadoDigital")]
	public class CertificadoDigitalEntity : Domain.entity.BasicEntity
	{
		private int _Id;
		private byte[] _TimeStamp;
		private string _CnpjCpfTitular;
		private string _NomeDoTitular;
		private string _Emissor;
		private string _NumeroDeSerie;
		private string _Thumbprint;
		private DateTime _ValidoDe;
		private DateTime _ValidoAte;
		private byte[] _PfxCifrado;
		private byte[] _SenhaCifrada;
		private byte[] _ChaveCifrada;
		private string _ThumbprintKek;
		private string _VersaoDoTermoDeCiencia;
		private DateTime _DataDeInclusao;
		private int _IdUsuarioInclusao;
		private DateTime? _DataDeExclusao;
		private int? _IdUsuarioExclusao;

		/// <summary>
		/// The database assigns Id on insert, and LINQ to SQL copies the generated key back after
		/// SubmitChanges. Until then a new instance carries 0.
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
					this.SendPropertyChanging(CertificadoDigitalBasicDataTransfer.ID_PROPERTY_NAME);
                }
			}
		}

		/// <summary>
		/// IsVersion makes LINQ to SQL put this row version in the WHERE clause of UPDATE and
		/// DELETE and re-read it after each write. A stale TimeStamp therefore raises
		/// ChangeConflictException on SubmitChanges.
		/// </summary>
		[Column(IsVersion = true)]
		public override byte[] TimeStamp
		{
			get{ return this._TimeStamp; }
			set
			{
				// Equals on two arrays compares references, not bytes. Assigning a fresh array
				// with identical contents counts as a change and is reported, while going from
				// null to null is not.
				if ((Equals(this._TimeStamp, value) == false))
				{
					this._TimeStamp = value;
					this.SendPropertyChanging(CertificadoDigitalBasicDataTransfer.TIMESTAMP_PROPERTY_NAME);
                }
			}
		}

		[Column]
		public string CnpjCpfTitular
		{
			get{ return this._CnpjCpfTitular; }
			set
			{
				// string.Equals is ordinal and case-sensitive, so changing "abc" to "ABC" is
				// reported. Null versus an empty string also counts as a change.
				if ((string.Equals(this._CnpjCpfTitular, value) == false))
				{
					this._CnpjCpfTitular = value;
					this.SendPropertyChanging(CertificadoDigitalBasicDataTransfer.CNPJCPFTITULAR_PROPERTY_NAME);
                }
			}
		}

		[Column]
		public string NomeDoTitular
		{
			get{ return this._NomeDoTitular; }
			set
			{
				if ((string.Equals(this._NomeDoTitular, value) == false))
				{
					this._NomeDoTitular = value;
					this.SendPropertyChanging(CertificadoDigitalBasicDataTransfer.NOMEDOTITULAR_PROPERTY_NAME);
                }
			}
		}

		[Column]
		public string Emissor
		{
			get{ return this._Emissor; }
			set
			{
				if ((string.Equals(this._Emissor, value) == false))
				{
					this._Emissor = value;
					this.SendPropertyChanging(CertificadoDigitalBasicDataTransfer.EMISSOR_PROPERTY_NAME);
                }
			}
		}

		[Column]
		public string NumeroDeSerie
		{
			get{ return this._NumeroDeSerie; }
			set
			{
				if ((string.Equals(this._NumeroDeSerie, value) == false))
				{
					this._NumeroDeSerie = value;
					this.SendPropertyChanging(CertificadoDigitalBasicDataTransfer.NUMERODESERIE_PROPERTY_NAME);
                }
			}
		}

		[Column]
		public string Thumbprint
		{
			get{ return this._Thumbprint; }
			set
			{
				if ((string.Equals(this._Thumbprint, value) == false))
				{
					this._Thumbprint = value;
					this.SendPropertyChanging(CertificadoDigitalBasicDataTransfer.THUMBPRINT_PROPERTY_NAME);
                }
			}
		}

		[Column]
		public DateTime ValidoDe
		{
			get{ return this._ValidoDe; }
			set
			{
				// DateTime.Equals compares ticks only and ignores Kind. Replacing a Local value
				// with a Utc value of the same ticks is not treated as a change and sends no
				// notification.
				if ((DateTime.Equals(this._ValidoDe, value) == false))
				{
					this._ValidoDe = value;
					this.SendPropertyChanging(CertificadoDigitalBasicDataTransfer.VALIDODE_PROPERTY_NAME);
                }
			}
		}

		[Column]
		public DateTime ValidoAte
		{
			get{ return this._ValidoAte; }
			set
			{
				if ((DateTime.Equals(this._ValidoAte, value) == false))
				{
					this._ValidoAte = value;
					this.SendPropertyChanging(CertificadoDigitalBasicDataTransfer.VALIDOATE_PROPERTY_NAME);
                }
			}
		}

		/// <summary>
		/// UpdateCheck.Never leaves this large binary column out of the optimistic-concurrency
		/// WHERE clause, so an update never sends the stored blob back for comparison. DbType fixes
		/// the SQL type LINQ to SQL uses for the column.
		/// </summary>
		[Column(DbType = "varbinary(max)", UpdateCheck = UpdateCheck.Never)]
		public byte[] PfxCifrado
		{
			get{ return this._PfxCifrado; }
			set
			{
				if ((Equals(this._PfxCifrado, value) == false))
				{
					this._PfxCifrado = value;
					this.SendPropertyChanging(CertificadoDigitalBasicDataTransfer.PFXCIFRADO_PROPERTY_NAME);
                }
			}
		}

		/// <summary>
		/// Mapped like PfxCifrado: varbinary(max), excluded from conflict checks, and compared by
		/// array reference in the setter.
		/// </summary>
		[Column(DbType = "varbinary(max)", UpdateCheck = UpdateCheck.Never)]
		public byte[] SenhaCifrada
		{
			get{ return this._SenhaCifrada; }
			set
			{
				if ((Equals(this._SenhaCifrada, value) == false))
				{
					this._SenhaCifrada = value;
					this.SendPropertyChanging(CertificadoDigitalBasicDataTransfer.SENHACIFRADA_PROPERTY_NAME);
                }
			}
		}

		/// <summary>
		/// Same mapping and reference comparison as the other two blob columns.
		/// </summary>
		[Column(DbType = "varbinary(max)", UpdateCheck = UpdateCheck.Never)]
		public byte[] ChaveCifrada
		{
			get{ return this._ChaveCifrada; }
			set
			{
				if ((Equals(this._ChaveCifrada, value) == false))
				{
					this._ChaveCifrada = value;
					this.SendPropertyChanging(CertificadoDigitalBasicDataTransfer.CHAVECIFRADA_PROPERTY_NAME);
                }
			}
		}

		[Column]
		public string ThumbprintKek
		{
			get{ return this._ThumbprintKek; }
			set
			{
				if ((string.Equals(this._ThumbprintKek, value) == false))
				{
					this._ThumbprintKek = value;
					this.SendPropertyChanging(CertificadoDigitalBasicDataTransfer.THUMBPRINTKEK_PROPERTY_NAME);
                }
			}
		}

		[Column]
		public string VersaoDoTermoDeCiencia
		{
			get{ return this._VersaoDoTermoDeCiencia; }
			set
			{
				if ((string.Equals(this._VersaoDoTermoDeCiencia, value) == false))
				{
					this._VersaoDoTermoDeCiencia = value;
					this.SendPropertyChanging(CertificadoDigitalBasicDataTransfer.VERSAODOTERMODECIENCIA_PROPERTY_NAME);
                }
			}
		}

		/// <summary>
		/// Non-nullable, so unless it is assigned, an insert sends default(DateTime), which is
		/// DateTime.MinValue.
		/// </summary>
		[Column]
		public DateTime DataDeInclusao
		{
			get{ return this._DataDeInclusao; }
			set
			{
				if ((DateTime.Equals(this._DataDeInclusao, value) == false))
				{
					this._DataDeInclusao = value;
					this.SendPropertyChanging(CertificadoDigitalBasicDataTransfer.DATADEINCLUSAO_PROPERTY_NAME);
                }
			}
		}

		[Column]
		public int IdUsuarioInclusao
		{
			get{ return this._IdUsuarioInclusao; }
			set
			{
				if ((this._IdUsuarioInclusao != value))
				{
					this._IdUsuarioInclusao = value;
					this.SendPropertyChanging(CertificadoDigitalBasicDataTransfer.IDUSUARIOINCLUSAO_PROPERTY_NAME);
                }
			}
		}

		[Column]
		public DateTime? DataDeExclusao
		{
			get{ return this._DataDeExclusao; }
			set
			{
				// The lifted != treats two nulls as equal and null versus any date as different.
				// Clearing an already-null DataDeExclusao therefore sends no notification.
				if ((this._DataDeExclusao != value))
				{
					this._DataDeExclusao = value;
					this.SendPropertyChanging(CertificadoDigitalBasicDataTransfer.DATADEEXCLUSAO_PROPERTY_NAME);
                }
			}
		}

		[Column]
		public int? IdUsuarioExclusao
		{
			get{ return this._IdUsuarioExclusao; }
			set
			{
				if ((this._IdUsuarioExclusao != value))
				{
					this._IdUsuarioExclusao = value;
					this.SendPropertyChanging(CertificadoDigitalBasicDataTransfer.IDUSUARIOEXCLUSAO_PROPERTY_NAME);
                }
			}
		}
	}
}
