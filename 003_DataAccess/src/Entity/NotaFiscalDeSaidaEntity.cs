/*
 * Maps rows of the NotaFiscalDeSaida table to objects for LINQ to SQL, with one private field
 * behind each [Column] property. Each setter returns early when the new value equals the stored
 * one, so NotifyPropertyChanged from BasicEntity runs only on a real change. The setters compare
 * values in different ways. Ints, bools, decimals and non-nullable dates use ==. Nullables and the
 * byte array use object.Equals. Strings use an ordinal comparison. The class does no validation
 * and no calculation: totals, SEFAZ fields, the XML and the JSON are stored exactly as they are
 * assigned.
 */
using System;
using System.ComponentModel;
using System.Data.Linq.Mapping;
using Domain.entity;

namespace DataAccess.Entity
{
    /// <summary>
    /// An outgoing invoice (NF-e de saída): header, SEFAZ status and totals. DadosAgropecuarios holds the agricultural data of the NF-e as JSON.
    /// </summary>
    [Table(Name = "NotaFiscalDeSaida")]
    public class NotaFiscalDeSaidaEntity : BasicEntity
    {
        /// <summary>
        /// Backing fields, one per mapped column. Only the property setters raise change
        /// notification, so code that writes a field directly changes the value without any
        /// listener hearing of it.
        /// </summary>
        private int _id;
        private byte[] _timeStamp;
        private int _idEmpresa;
        private int _idTipo;
        private int _idNaturezaDeOperacao;
        private int _idCliente;
        /// <summary>
        /// Nullable reference fields start as null and are written to the database as NULL until
        /// set. A non-nullable id above starts at 0 instead.
        /// </summary>
        private int? _idAnoAgricola;
        private int? _idInscricaoEstadual;
        private int? _idUnidadeDaFederacaoDoReboque;
        private int? _idUnidadeDaFederacaoDoVeiculo;
        private int? _idPedido;
        private int? _idPesagem;
        private int? _idLocalDeEntrega;
        private int? _idTransportadora;
        /// <summary>
        /// Non-nullable dates start as DateTime.MinValue until assigned. The nullable ones start as
        /// null.
        /// </summary>
        private DateTime _dataDeEmissao;
        private DateTime _dataDeSaida;
        private DateTime? _dataDeCarregamento;
        private DateTime? _dataPrevistaDeEntrega;
        private string _numeroNotaFiscal;
        private string _serieNotaFiscal;
        /// <summary>
        /// The five money fields are independent. Nothing in this class derives ValorLiquido or
        /// ValorTotalParaRecebimento from the others, so any relation among them has to be kept by
        /// the code that sets them.
        /// </summary>
        private decimal _valorTotalDosProdutos;
        private decimal _valorAcrescimosEDescontos;
        private decimal _valorLiquido;
        private decimal _valorTotalDasRetencoes;
        private decimal _valorTotalParaRecebimento;
        private string _chaveDeAcesso;
        private string _observacoes;
        private bool _dispensaConfirmacao;
        /// <summary>
        /// The whole XML lives in memory and in one column as a single string. Its setter compares
        /// the full text on every assignment.
        /// </summary>
        private string _arquivoXml;
        private string _numeroReciboSefaz;
        private string _codigoSituacaoSefaz;
        private string _motivoRejeicaoSefaz;
        /// <summary>
        /// A non-nullable int, so it reads 0 until it is set. Finalidade and IsConsumidorFinal
        /// below are nullable ints instead.
        /// </summary>
        private int _tipoDeNotaFiscal;
        private int? _finalidade;
        private int? _isConsumidorFinal;
        private string _informacoesAdicionaisFisco;
        private string _informacoesComplementares;
        private string _placaDoVeiculo;
        private string _placaDoReboque;
        private int? _modalidadeFrete;
        private string _situacaoNFe;
        /// <summary>
        /// Holds raw text. Nothing in this class parses or checks it.
        /// </summary>
        private string _dadosAgropecuarios;
        private DateTime? _dataDeLiquidacaoDoFrete;

        /// <summary>
        /// Before an insert, Id holds the int default of 0. When changes are submitted, LINQ to SQL
        /// writes the key the database generated back through this setter. Because 0 differs from
        /// the new key, the notification fires.
        /// </summary>
        [Column(IsPrimaryKey = true, IsDbGenerated = true)]
        public override int Id
        {
            get => _id;
            set
            {
                if (_id == value) return;
                _id = value;
                NotifyPropertyChanged(nameof(Id));
            }
        }

        /// <summary>
        /// LINQ to SQL treats this as the row version. It adds it to the WHERE clause of updates
        /// and deletes and refreshes it after each one. A stale value makes the submit fail with a
        /// concurrency conflict instead of overwriting the row.
        /// </summary>
        [Column(IsVersion = true)]
        public override byte[] TimeStamp
        {
            get => _timeStamp;
            set
            {
                // object.Equals on two arrays compares references, not bytes. So a new array
                // holding the same bytes still counts as a change and raises the notification.
                if (Equals(_timeStamp, value)) return;
                _timeStamp = value;
                NotifyPropertyChanged(nameof(TimeStamp));
            }
        }

        /// <summary>
        /// Because the field defaults to 0 and the check uses ==, assigning 0 to a new instance
        /// returns early and raises no notification.
        /// </summary>
        [Column]
        public int IdEmpresa
        {
            get => _idEmpresa;
            set
            {
                if (_idEmpresa == value) return;
                _idEmpresa = value;
                NotifyPropertyChanged(nameof(IdEmpresa));
            }
        }

        [Column]
        public int IdTipo
        {
            get => _idTipo;
            set
            {
                if (_idTipo == value) return;
                _idTipo = value;
                NotifyPropertyChanged(nameof(IdTipo));
            }
        }

        [Column]
        public int IdNaturezaDeOperacao
        {
            get => _idNaturezaDeOperacao;
            set
            {
                if (_idNaturezaDeOperacao == value) return;
                _idNaturezaDeOperacao = value;
                NotifyPropertyChanged(nameof(IdNaturezaDeOperacao));
            }
        }

        [Column]
        public int IdCliente
        {
            get => _idCliente;
            set
            {
                if (_idCliente == value) return;
                _idCliente = value;
                NotifyPropertyChanged(nameof(IdCliente));
            }
        }

        /// <summary>
        /// Nullable ids are compared with object.Equals. Equals(null, null) is true, so clearing a
        /// value that is already null does nothing. Equals(5, 5) boxes both values and compares
        /// them, so it returns true as well.
        /// </summary>
        [Column]
        public int? IdAnoAgricola
        {
            get => _idAnoAgricola;
            set
            {
                if (Equals(_idAnoAgricola, value)) return;
                _idAnoAgricola = value;
                NotifyPropertyChanged(nameof(IdAnoAgricola));
            }
        }

        [Column]
        public int? IdInscricaoEstadual
        {
            get => _idInscricaoEstadual;
            set
            {
                if (Equals(_idInscricaoEstadual, value)) return;
                _idInscricaoEstadual = value;
                NotifyPropertyChanged(nameof(IdInscricaoEstadual));
            }
        }

        [Column]
        public int? IdUnidadeDaFederacaoDoReboque
        {
            get => _idUnidadeDaFederacaoDoReboque;
            set
            {
                if (Equals(_idUnidadeDaFederacaoDoReboque, value)) return;
                _idUnidadeDaFederacaoDoReboque = value;
                NotifyPropertyChanged(nameof(IdUnidadeDaFederacaoDoReboque));
            }
        }

        [Column]
        public int? IdUnidadeDaFederacaoDoVeiculo
        {
            get => _idUnidadeDaFederacaoDoVeiculo;
            set
            {
                if (Equals(_idUnidadeDaFederacaoDoVeiculo, value)) return;
                _idUnidadeDaFederacaoDoVeiculo = value;
                NotifyPropertyChanged(nameof(IdUnidadeDaFederacaoDoVeiculo));
            }
        }

        [Column]
        public int? IdPedido
        {
            get => _idPedido;
            set
            {
                if (Equals(_idPedido, value)) return;
                _idPedido = value;
                NotifyPropertyChanged(nameof(IdPedido));
            }
        }

        [Column]
        public int? IdPesagem
        {
            get => _idPesagem;
            set
            {
                if (Equals(_idPesagem, value)) return;
                _idPesagem = value;
                NotifyPropertyChanged(nameof(IdPesagem));
            }
        }

        [Column]
        public int? IdLocalDeEntrega
        {
            get => _idLocalDeEntrega;
            set
            {
                if (Equals(_idLocalDeEntrega, value)) return;
                _idLocalDeEntrega = value;
                NotifyPropertyChanged(nameof(IdLocalDeEntrega));
            }
        }

        [Column]
        public int? IdTransportadora
        {
            get => _idTransportadora;
            set
            {
                if (Equals(_idTransportadora, value)) return;
                _idTransportadora = value;
                NotifyPropertyChanged(nameof(IdTransportadora));
            }
        }

        /// <summary>
        /// DateTime == compares ticks only and ignores Kind. Assigning the same clock time marked
        /// Utc to a field that holds it marked Local returns early, and the field keeps its old
        /// Kind.
        /// </summary>
        [Column]
        public DateTime DataDeEmissao
        {
            get => _dataDeEmissao;
            set
            {
                if (_dataDeEmissao == value) return;
                _dataDeEmissao = value;
                NotifyPropertyChanged(nameof(DataDeEmissao));
            }
        }

        [Column]
        public DateTime DataDeSaida
        {
            get => _dataDeSaida;
            set
            {
                if (_dataDeSaida == value) return;
                _dataDeSaida = value;
                NotifyPropertyChanged(nameof(DataDeSaida));
            }
        }

        /// <summary>
        /// object.Equals on boxed DateTime values also compares ticks only, so nullable dates
        /// follow the same Kind-blind rule. Setting null over null is a no-op.
        /// </summary>
        [Column]
        public DateTime? DataDeCarregamento
        {
            get => _dataDeCarregamento;
            set
            {
                if (Equals(_dataDeCarregamento, value)) return;
                _dataDeCarregamento = value;
                NotifyPropertyChanged(nameof(DataDeCarregamento));
            }
        }

        [Column]
        public DateTime? DataPrevistaDeEntrega
        {
            get => _dataPrevistaDeEntrega;
            set
            {
                if (Equals(_dataPrevistaDeEntrega, value)) return;
                _dataPrevistaDeEntrega = value;
                NotifyPropertyChanged(nameof(DataPrevistaDeEntrega));
            }
        }

        /// <summary>
        /// Strings are compared ordinally, so the check is case-sensitive and culture-free. "001"
        /// and "1" differ, and null and "" differ, so replacing null with "" raises a notification.
        /// </summary>
        [Column]
        public string NumeroNotaFiscal
        {
            get => _numeroNotaFiscal;
            set
            {
                if (string.Equals(_numeroNotaFiscal, value, StringComparison.Ordinal)) return;
                _numeroNotaFiscal = value;
                NotifyPropertyChanged(nameof(NumeroNotaFiscal));
            }
        }

        [Column]
        public string SerieNotaFiscal
        {
            get => _serieNotaFiscal;
            set
            {
                if (string.Equals(_serieNotaFiscal, value, StringComparison.Ordinal)) return;
                _serieNotaFiscal = value;
                NotifyPropertyChanged(nameof(SerieNotaFiscal));
            }
        }

        /// <summary>
        /// Decimal == ignores scale, so 10.5m == 10.50m. Assigning 10.50m over 10.5m returns early,
        /// and the field keeps 10.5m with its original scale.
        /// </summary>
        [Column]
        public decimal ValorTotalDosProdutos
        {
            get => _valorTotalDosProdutos;
            set
            {
                if (_valorTotalDosProdutos == value) return;
                _valorTotalDosProdutos = value;
                NotifyPropertyChanged(nameof(ValorTotalDosProdutos));
            }
        }

        [Column]
        public decimal ValorAcrescimosEDescontos
        {
            get => _valorAcrescimosEDescontos;
            set
            {
                if (_valorAcrescimosEDescontos == value) return;
                _valorAcrescimosEDescontos = value;
                NotifyPropertyChanged(nameof(ValorAcrescimosEDescontos));
            }
        }

        [Column]
        public decimal ValorLiquido
        {
            get => _valorLiquido;
            set
            {
                if (_valorLiquido == value) return;
                _valorLiquido = value;
                NotifyPropertyChanged(nameof(ValorLiquido));
            }
        }

        [Column]
        public decimal ValorTotalDasRetencoes
        {
            get => _valorTotalDasRetencoes;
            set
            {
                if (_valorTotalDasRetencoes == value) return;
                _valorTotalDasRetencoes = value;
                NotifyPropertyChanged(nameof(ValorTotalDasRetencoes));
            }
        }

        [Column]
        public decimal ValorTotalParaRecebimento
        {
            get => _valorTotalParaRecebimento;
            set
            {
                if (_valorTotalParaRecebimento == value) return;
                _valorTotalParaRecebimento = value;
                NotifyPropertyChanged(nameof(ValorTotalParaRecebimento));
            }
        }

        /// <summary>
        /// Stored as given. The setter checks neither length nor format, so any string, including
        /// null, reaches the column.
        /// </summary>
        [Column]
        public string ChaveDeAcesso
        {
            get => _chaveDeAcesso;
            set
            {
                if (string.Equals(_chaveDeAcesso, value, StringComparison.Ordinal)) return;
                _chaveDeAcesso = value;
                NotifyPropertyChanged(nameof(ChaveDeAcesso));
            }
        }

        [Column]
        public string Observacoes
        {
            get => _observacoes;
            set
            {
                if (string.Equals(_observacoes, value, StringComparison.Ordinal)) return;
                _observacoes = value;
                NotifyPropertyChanged(nameof(Observacoes));
            }
        }

        /// <summary>
        /// A plain bool column that starts as false. Only a real change between true and false
        /// notifies.
        /// </summary>
        [Column]
        public bool DispensaConfirmacao
        {
            get => _dispensaConfirmacao;
            set
            {
                if (_dispensaConfirmacao == value) return;
                _dispensaConfirmacao = value;
                NotifyPropertyChanged(nameof(DispensaConfirmacao));
            }
        }

        [Column]
        public string ArquivoXml
        {
            get => _arquivoXml;
            set
            {
                if (string.Equals(_arquivoXml, value, StringComparison.Ordinal)) return;
                _arquivoXml = value;
                NotifyPropertyChanged(nameof(ArquivoXml));
            }
        }

        /// <summary>
        /// The three SEFAZ fields are independent strings. Setting one leaves the others as they
        /// were, so updating the status code does not clear an older MotivoRejeicaoSefaz.
        /// </summary>
        [Column]
        public string NumeroReciboSefaz
        {
            get => _numeroReciboSefaz;
            set
            {
                if (string.Equals(_numeroReciboSefaz, value, StringComparison.Ordinal)) return;
                _numeroReciboSefaz = value;
                NotifyPropertyChanged(nameof(NumeroReciboSefaz));
            }
        }

        [Column]
        public string CodigoSituacaoSefaz
        {
            get => _codigoSituacaoSefaz;
            set
            {
                // Compared as text, so "100" and " 100" count as different values.
                if (string.Equals(_codigoSituacaoSefaz, value, StringComparison.Ordinal)) return;
                _codigoSituacaoSefaz = value;
                NotifyPropertyChanged(nameof(CodigoSituacaoSefaz));
            }
        }

        [Column]
        public string MotivoRejeicaoSefaz
        {
            get => _motivoRejeicaoSefaz;
            set
            {
                if (string.Equals(_motivoRejeicaoSefaz, value, StringComparison.Ordinal)) return;
                _motivoRejeicaoSefaz = value;
                NotifyPropertyChanged(nameof(MotivoRejeicaoSefaz));
            }
        }

        [Column]
        public int TipoDeNotaFiscal
        {
            get => _tipoDeNotaFiscal;
            set
            {
                if (_tipoDeNotaFiscal == value) return;
                _tipoDeNotaFiscal = value;
                NotifyPropertyChanged(nameof(TipoDeNotaFiscal));
            }
        }

        [Column]
        public int? Finalidade
        {
            get => _finalidade;
            set
            {
                if (Equals(_finalidade, value)) return;
                _finalidade = value;
                NotifyPropertyChanged(nameof(Finalidade));
            }
        }

        /// <summary>
        /// Despite the Is prefix, this is a nullable int column, not a bool. Any int or null is
        /// accepted unchanged.
        /// </summary>
        [Column]
        public int? IsConsumidorFinal
        {
            get => _isConsumidorFinal;
            set
            {
                if (Equals(_isConsumidorFinal, value)) return;
                _isConsumidorFinal = value;
                NotifyPropertyChanged(nameof(IsConsumidorFinal));
            }
        }

        [Column]
        public string InformacoesAdicionaisFisco
        {
            get => _informacoesAdicionaisFisco;
            set
            {
                if (string.Equals(_informacoesAdicionaisFisco, value, StringComparison.Ordinal)) return;
                _informacoesAdicionaisFisco = value;
                NotifyPropertyChanged(nameof(InformacoesAdicionaisFisco));
            }
        }

        [Column]
        public string InformacoesComplementares
        {
            get => _informacoesComplementares;
            set
            {
                if (string.Equals(_informacoesComplementares, value, StringComparison.Ordinal)) return;
                _informacoesComplementares = value;
                NotifyPropertyChanged(nameof(InformacoesComplementares));
            }
        }

        /// <summary>
        /// Plates are compared ordinally. A plate entered in lowercase differs from the same plate
        /// in uppercase and notifies.
        /// </summary>
        [Column]
        public string PlacaDoVeiculo
        {
            get => _placaDoVeiculo;
            set
            {
                if (string.Equals(_placaDoVeiculo, value, StringComparison.Ordinal)) return;
                _placaDoVeiculo = value;
                NotifyPropertyChanged(nameof(PlacaDoVeiculo));
            }
        }

        [Column]
        public string PlacaDoReboque
        {
            get => _placaDoReboque;
            set
            {
                if (string.Equals(_placaDoReboque, value, StringComparison.Ordinal)) return;
                _placaDoReboque = value;
                NotifyPropertyChanged(nameof(PlacaDoReboque));
            }
        }

        [Column]
        public int? ModalidadeFrete
        {
            get => _modalidadeFrete;
            set
            {
                if (Equals(_modalidadeFrete, value)) return;
                _modalidadeFrete = value;
                NotifyPropertyChanged(nameof(ModalidadeFrete));
            }
        }

        /// <summary>
        /// A free string with no check against a fixed set of values. CodigoSituacaoSefaz above is
        /// kept separately.
        /// </summary>
        [Column]
        public string SituacaoNFe
        {
            get => _situacaoNFe;
            set
            {
                if (string.Equals(_situacaoNFe, value, StringComparison.Ordinal)) return;
                _situacaoNFe = value;
                NotifyPropertyChanged(nameof(SituacaoNFe));
            }
        }

        [Column]
        public string DadosAgropecuarios
        {
            get => _dadosAgropecuarios;
            set
            {
                // Compared as raw text. JSON with the same content but different whitespace or key
                // order counts as a change and notifies.
                if (string.Equals(_dadosAgropecuarios, value, StringComparison.Ordinal)) return;
                _dadosAgropecuarios = value;
                NotifyPropertyChanged(nameof(DadosAgropecuarios));
            }
        }

        /// <summary>
        /// Nullable like the other optional dates. It stays null until a value is assigned, and it
        /// is compared by ticks through object.Equals.
        /// </summary>
        [Column]
        public DateTime? DataDeLiquidacaoDoFrete
        {
            get => _dataDeLiquidacaoDoFrete;
            set
            {
                if (Equals(_dataDeLiquidacaoDoFrete, value)) return;
                _dataDeLiquidacaoDoFrete = value;
                NotifyPropertyChanged(nameof(DataDeLiquidacaoDoFrete));
            }
        }
    }
}
