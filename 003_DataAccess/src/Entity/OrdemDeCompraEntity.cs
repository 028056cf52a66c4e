/*
 * Maps rows of OrdemDeCompra for LINQ to SQL. The first group of columns uses backing fields and
 * setters that call NotifyPropertyChanged only when the value differs. The later columns are plain
 * auto-properties. Id is generated by the database on insert, and TimeStamp is the row version
 * used in update and delete checks.
 */
using System;
using System.Data.Linq.Mapping;
using Domain.entity;

namespace DataAccess.Entity
{
    /// <summary>
    /// A purchase order: company, supplier, date, kind, situation (Enumeradores.OrdemDeCompraSituacao), currency and who approved it.
    /// </summary>
    [Table(Name = "OrdemDeCompra")]
    public class OrdemDeCompraEntity : BasicEntity
    {
        private int _id;
        private byte[] _timeStamp;
        /// <summary>
        /// A string column compared ordinally. The setter does not generate it, so a new instance
        /// has a null Uid until one is assigned.
        /// </summary>
        private string _uid;
        private int _idEmpresa;
        private int _idFornecedor;
        private DateTime _data;
        private string _tipoDeOrdem;
        /// <summary>
        /// Stored as a raw int, and 0 until set. Any int is accepted and passed to the column
        /// without range checking.
        /// </summary>
        private int _situacao;
        private int? _idMoeda;
        private string _observacoes;
        /// <summary>
        /// IdUsuarioAprovador and DataDaAprovacao are separate nullable fields. Setting one does
        /// not set or clear the other.
        /// </summary>
        private int? _idUsuarioAprovador;
        private DateTime? _dataDaAprovacao;

        [Column(IsPrimaryKey = true, IsDbGenerated = true)]
        public override int Id { get => _id; set { if (_id == value) return; _id = value; NotifyPropertyChanged(nameof(Id)); } }

        [Column(IsVersion = true)]
        public override byte[] TimeStamp { get => _timeStamp; set { if (Equals(_timeStamp, value)) return; _timeStamp = value; NotifyPropertyChanged(nameof(TimeStamp)); } }

        [Column]
        public string Uid { get => _uid; set { if (String.Equals(_uid, value, StringComparison.Ordinal)) return; _uid = value; NotifyPropertyChanged(nameof(Uid)); } }

        [Column]
        public int IdEmpresa { get => _idEmpresa; set { if (_idEmpresa == value) return; _idEmpresa = value; NotifyPropertyChanged(nameof(IdEmpresa)); } }

        [Column]
        public int IdFornecedor { get => _idFornecedor; set { if (_idFornecedor == value) return; _idFornecedor = value; NotifyPropertyChanged(nameof(IdFornecedor)); } }

        [Column]
        public DateTime Data { get => _data; set { if (_data == value) return; _data = value; NotifyPropertyChanged(nameof(Data)); } }

        [Column]
        public string TipoDeOrdem { get => _tipoDeOrdem; set { if (String.Equals(_tipoDeOrdem, value, StringComparison.Ordinal)) return; _tipoDeOrdem = value; NotifyPropertyChanged(nameof(TipoDeOrdem)); } }

        [Column]
        public int Situacao { get => _situacao; set { if (_situacao == value) return; _situacao = value; NotifyPropertyChanged(nameof(Situacao)); } }

        [Column]
        public int? IdMoeda { get => _idMoeda; set { if (Equals(_idMoeda, value)) return; _idMoeda = value; NotifyPropertyChanged(nameof(IdMoeda)); } }

        [Column]
        public string Observacoes { get => _observacoes; set { if (String.Equals(_observacoes, value, StringComparison.Ordinal)) return; _observacoes = value; NotifyPropertyChanged(nameof(Observacoes)); } }

        [Column]
        public int? IdUsuarioAprovador { get => _idUsuarioAprovador; set { if (Equals(_idUsuarioAprovador, value)) return; _idUsuarioAprovador = value; NotifyPropertyChanged(nameof(IdUsuarioAprovador)); } }

        [Column]
        public DateTime? DataDaAprovacao { get => _dataDaAprovacao; set { if (Equals(_dataDaAprovacao, value)) return; _dataDaAprovacao = value; NotifyPropertyChanged(nameof(DataDaAprovacao)); } }

        /// <summary>
        /// These auto-properties raise no NotifyPropertyChanged when assigned, unlike the columns
        /// above them.
        /// </summary>
        [Column] public string Titulo { get; set; }
        [Column] public int? IdAnoAgricola { get; set; }
        [Column] public int? IdInscricaoEstadual { get; set; }
        [Column] public int? IdMapa { get; set; }
        [Column] public int? IdCultura { get; set; }
        [Column] public int? IdCentroDeInvestimento { get; set; }
        [Column] public string CondicaoDePagamento { get; set; }
        [Column] public string FormaDePagamento { get; set; }
        [Column] public string PrazoDeEntrega { get; set; }
        [Column] public string NumeroDoPedido { get; set; }
        /// <summary>
        /// Both exchange fields are nullable and independent. A rate can be stored without a date,
        /// or a date without a rate.
        /// </summary>
        [Column] public DateTime? DataDoCambio { get; set; }
        [Column] public decimal? TaxaDeCambio { get; set; }

        /// <summary>
        /// The addresses, as JSON of OrdemDeCompraBO.EnderecoBO.
        /// </summary>
        [Column] public string EnderecoDeEntrega { get; set; }
        /// <summary>
        /// Like EnderecoDeEntrega, these are plain string columns. The mapping neither parses nor
        /// checks their content.
        /// </summary>
        [Column] public string EnderecoDeCobranca { get; set; }
        [Column] public string EnderecoDeFaturamento { get; set; }
    }
}
