/*
 * Maps one row of the EventoDFe table to an object for LINQ to SQL, with one property per column.
 * Each setter compares the incoming value with its backing field and, only when they differ,
 * stores it and calls __n07f2e0d28ba9804aacadc75f with the matching PropertyNames constant, so
 * assigning an equal value does nothing. Id and TimeStamp override members of BasicEntity.
 */
using System;
using System.Data.Linq.Mapping;
using Domain.entity;

namespace DataAccess.Entity
{
	/// <summary>
	/// The Table attribute binds the class to the EventoDFe table, and each member marked Column
	/// maps to a column of the same name.
	/// </summary>
	[Table(Name = "EventoDFe")]
	public class EventoDFeEntity : BasicEntity
	{
		private int _Id;

		private byte[] _TimeStamp;

		private string _Nsu;

		private string _ChaveDeAcesso;

		private DateTime _DataDeEmissao;

		private int _TipoDeOperacao;

		private DateTime _DataDoRecebimento;

		private string _NumeroDoProtocolo;

		private int _SituacaoNFe;

		private int _CodigoManifestacao;

		private string _CnpjCpfDestinatario;

		private string _ArquivoXml;

		/// <summary>
		/// The database assigns Id on insert, so a new entity holds 0 until LINQ to SQL reads the
		/// generated key back.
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

		/// <summary>
		/// The version column lets LINQ to SQL detect that the row changed between reading and
		/// updating it.
		/// </summary>
		[Column(IsVersion = true)]
		public override byte[] TimeStamp
		{
			get
			{
				return _TimeStamp;
			}
			set
			{
				// object.Equals compares array references, so a new array with identical bytes
				// still counts as a change.
				if (!object.Equals(_TimeStamp, value))
				{
					_TimeStamp = value;
					__n07f2e0d28ba9804aacadc75f(PropertyNames.TimeStamp);
				}
			}
		}

		[Column]
		public string Nsu
		{
			get
			{
				return _Nsu;
			}
			set
			{
				// Ordinal comparison is case-sensitive: "abc" to "ABC" counts as a change, while
				// null to null does not.
				if (!string.Equals(_Nsu, value, StringComparison.Ordinal))
				{
					_Nsu = value;
					__n07f2e0d28ba9804aacadc75f(PropertyNames.Nsu);
				}
			}
		}

		[Column]
		public string ChaveDeAcesso
		{
			get
			{
				return _ChaveDeAcesso;
			}
			set
			{
				if (!string.Equals(_ChaveDeAcesso, value, StringComparison.Ordinal))
				{
					_ChaveDeAcesso = value;
					__n07f2e0d28ba9804aacadc75f(PropertyNames.ChaveDeAcesso);
				}
			}
		}

		[Column]
		public DateTime DataDeEmissao
		{
			get
			{
				return _DataDeEmissao;
			}
			set
			{
				// DateTime.Equals compares ticks only, so a value differing just in Kind leaves
				// the field unchanged.
				if (!DateTime.Equals(_DataDeEmissao, value))
				{
					_DataDeEmissao = value;
					__n07f2e0d28ba9804aacadc75f(PropertyNames.DataDeEmissao);
				}
			}
		}

		/// <summary>
		/// Stored as smallint, so only values from -32768 to 32767 can be saved even though the
		/// property is an int.
		/// </summary>
		[Column(DbType = "smallint")]
		public int TipoDeOperacao
		{
			get
			{
				return _TipoDeOperacao;
			}
			set
			{
				if (_TipoDeOperacao != value)
				{
					_TipoDeOperacao = value;
					__n07f2e0d28ba9804aacadc75f(PropertyNames.TipoDeOperacao);
				}
			}
		}

		[Column]
		public DateTime DataDoRecebimento
		{
			get
			{
				return _DataDoRecebimento;
			}
			set
			{
				if (!DateTime.Equals(_DataDoRecebimento, value))
				{
					_DataDoRecebimento = value;
					__n07f2e0d28ba9804aacadc75f(PropertyNames.DataDoRecebimento);
				}
			}
		}

		[Column]
		public string NumeroDoProtocolo
		{
			get
			{
				return _NumeroDoProtocolo;
			}
			set
			{
				if (!string.Equals(_NumeroDoProtocolo, value, StringComparison.Ordinal))
				{
					_NumeroDoProtocolo = value;
					__n07f2e0d28ba9804aacadc75f(PropertyNames.NumeroDoProtocolo);
				}
			}
		}

		[Column(DbType = "smallint")]
		public int SituacaoNFe
		{
			get
			{
				return _SituacaoNFe;
			}
			set
			{
				if (_SituacaoNFe != value)
				{
					_SituacaoNFe = value;
					__n07f2e0d28ba9804aacadc75f(PropertyNames.SituacaoNFe);
				}
			}
		}

		[Column(DbType = "smallint")]
		public int CodigoManifestacao
		{
			get
			{
				return _CodigoManifestacao;
			}
			set
			{
				if (_CodigoManifestacao != value)
				{
					_CodigoManifestacao = value;
					__n07f2e0d28ba9804aacadc75f(PropertyNames.CodigoManifestacao);
				}
			}
		}

		[Column]
		public string CnpjCpfDestinatario
		{
			get
			{
				return _CnpjCpfDestinatario;
			}
			set
			{
				if (!string.Equals(_CnpjCpfDestinatario, value, StringComparison.Ordinal))
				{
					_CnpjCpfDestinatario = value;
					__n07f2e0d28ba9804aacadc75f(PropertyNames.CnpjCpfDestinatario);
				}
			}
		}

		[Column]
		public string ArquivoXml
		{
			get
			{
				return _ArquivoXml;
			}
			set
			{
				if (!string.Equals(_ArquivoXml, value, StringComparison.Ordinal))
				{
					_ArquivoXml = value;
					__n07f2e0d28ba9804aacadc75f(PropertyNames.ArquivoXml);
				}
			}
		}
	}
}
