/*
 * Maps a supplier invoice row for LINQ to SQL through one-line properties that share a setter
 * rule. A setter returns when the new value equals the stored one; otherwise it stores the value
 * and calls NotifyPropertyChanged with the property name. Required links to other rows are plain
 * ints and optional ones are nullable ints, so null marks an absent link while 0 is an ordinary
 * value. The totals are separate decimal columns that the class never derives from one another, so
 * nothing here keeps them consistent. Only Id and TimeStamp carry extra mapping options.
 */
using System;
using System.Data.Linq.Mapping;
using Domain.entity;

namespace DataAccess.Entity
{
    /// <summary>
    /// A supplier's invoice (NF de entrada) as the purchase screen and the integrations save it; the account splits of the discount and of the credit are kept as JSON.
    /// </summary>
    [Table(Name = "NotaFiscalDeFornecedor")]
    public class NotaFiscalDeFornecedorEntity : BasicEntity
    {
        /// <summary>
        /// In these backing fields, the nullable ones start as null and the rest at their type
        /// defaults, so both non-nullable dates start at DateTime.MinValue and the amounts at 0.
        /// </summary>
        private int _id;
        private byte[] _timeStamp;
        private string _chaveDeAcesso;
        private string _codigoDocumentoFiscalIcms;
        private DateTime _dataDeEmissao;
        private DateTime _dataDeEntrada;
        private DateTime? _dataDeVencimento;
        private int _idAnoAgricola;
        private int? _idArquivoPdf;
        private int? _idArquivoRSE;
        private int? _idArquivoXml;
        private int _idEmpresa;
        private int _idFornecedor;
        private int? _idInscricaoEstadual;
        private int? _idNotaDeDebito;
        private int? _idPesagem;
        private int? _idRemetente;
        private int _idTipoDeEntrada;
        private int? _idUnidadeDeNegocio;
        private int? _idNotaMae;
        private int? _modalidadeFrete;
        private string _naturezaDaOperacao;
        private int _numeroNotaFiscal;
        private string _observacao;
        private string _informacoesComplementares;
        private string _serieNotaFiscal;
        private string _siglaDoEstadoDeOrigem;
        private string _siglaDoEstadoDeDestino;
        private int? _situacaoDeCompraSemOrdem;
        private string _tag1;
        private int _tipoDeOperacao;
        private decimal _valorDoDesconto;
        private decimal _valorImpostosARecuperar;
        private decimal _valorLiquido;
        private decimal _valorTotalDasRetencoesPersistidas;
        private decimal _valorTotalDosProdutos;
        private string _classificacaoContabilDoDesconto;
        private string _classificacaoContabilDoCredito;
        private decimal _percentagemTotalDasRetencoes;
        private decimal _valorDaBaseDeCalculoDasRetencoes;
        private decimal _valorTotalDasRetencoes;

        /// <summary>
        /// The database assigns Id on insert, and LINQ to SQL writes it back through this setter,
        /// which raises the notification. Before submit it stays 0.
        /// </summary>
        [Column(IsPrimaryKey = true, IsDbGenerated = true)]
        public override int Id { get => _id; set { if (_id == value) return; _id = value; NotifyPropertyChanged(nameof(Id)); } }

        /// <summary>
        /// As the version column, TimeStamp is matched by updates and deletes, so a row changed by
        /// another writer after loading makes SubmitChanges fail with a change conflict. The byte
        /// array is compared by reference, so a fresh array with the same bytes still notifies.
        /// </summary>
        [Column(IsVersion = true)]
        public override byte[] TimeStamp { get => _timeStamp; set { if (Equals(_timeStamp, value)) return; _timeStamp = value; NotifyPropertyChanged(nameof(TimeStamp)); } }

        /// <summary>
        /// The comparison is ordinal and case-sensitive, so a key that differs only by a
        /// surrounding space is a new value. No length or digit check is made here.
        /// </summary>
        [Column]
        public string ChaveDeAcesso { get => _chaveDeAcesso; set { if (String.Equals(_chaveDeAcesso, value, StringComparison.Ordinal)) return; _chaveDeAcesso = value; NotifyPropertyChanged(nameof(ChaveDeAcesso)); } }

        [Column]
        public string CodigoDocumentoFiscalIcms { get => _codigoDocumentoFiscalIcms; set { if (String.Equals(_codigoDocumentoFiscalIcms, value, StringComparison.Ordinal)) return; _codigoDocumentoFiscalIcms = value; NotifyPropertyChanged(nameof(CodigoDocumentoFiscalIcms)); } }

        [Column]
        public DateTime DataDeEmissao { get => _dataDeEmissao; set { if (_dataDeEmissao == value) return; _dataDeEmissao = value; NotifyPropertyChanged(nameof(DataDeEmissao)); } }

        /// <summary>
        /// DateTime compares by ticks only, so switching the Kind of an otherwise equal value
        /// returns early and keeps the old Kind.
        /// </summary>
        [Column]
        public DateTime DataDeEntrada { get => _dataDeEntrada; set { if (_dataDeEntrada == value) return; _dataDeEntrada = value; NotifyPropertyChanged(nameof(DataDeEntrada)); } }

        /// <summary>
        /// Equals treats null and null as equal and any date against null as different, so clearing
        /// a due date notifies once.
        /// </summary>
        [Column]
        public DateTime? DataDeVencimento { get => _dataDeVencimento; set { if (Equals(_dataDeVencimento, value)) return; _dataDeVencimento = value; NotifyPropertyChanged(nameof(DataDeVencimento)); } }

        /// <summary>
        /// IdAnoAgricola is non-nullable, so a note always carries a value here; a new instance
        /// holds 0 until it is set.
        /// </summary>
        [Column]
        public int IdAnoAgricola { get => _idAnoAgricola; set { if (_idAnoAgricola == value) return; _idAnoAgricola = value; NotifyPropertyChanged(nameof(IdAnoAgricola)); } }

        /// <summary>
        /// The three file ids (Pdf, RSE, Xml) are independent nullable links; setting one never
        /// clears another.
        /// </summary>
        [Column]
        public int? IdArquivoPdf { get => _idArquivoPdf; set { if (Equals(_idArquivoPdf, value)) return; _idArquivoPdf = value; NotifyPropertyChanged(nameof(IdArquivoPdf)); } }

        [Column]
        public int? IdArquivoRSE { get => _idArquivoRSE; set { if (Equals(_idArquivoRSE, value)) return; _idArquivoRSE = value; NotifyPropertyChanged(nameof(IdArquivoRSE)); } }

        [Column]
        public int? IdArquivoXml { get => _idArquivoXml; set { if (Equals(_idArquivoXml, value)) return; _idArquivoXml = value; NotifyPropertyChanged(nameof(IdArquivoXml)); } }

        [Column]
        public int IdEmpresa { get => _idEmpresa; set { if (_idEmpresa == value) return; _idEmpresa = value; NotifyPropertyChanged(nameof(IdEmpresa)); } }

        /// <summary>
        /// IdFornecedor is the required supplier id. The optional IdRemetente is a separate column
        /// and is never filled from this one.
        /// </summary>
        [Column]
        public int IdFornecedor { get => _idFornecedor; set { if (_idFornecedor == value) return; _idFornecedor = value; NotifyPropertyChanged(nameof(IdFornecedor)); } }

        [Column]
        public int? IdInscricaoEstadual { get => _idInscricaoEstadual; set { if (Equals(_idInscricaoEstadual, value)) return; _idInscricaoEstadual = value; NotifyPropertyChanged(nameof(IdInscricaoEstadual)); } }

        /// <summary>
        /// This optional debit-note link is held as a bare number, so setting it does not load or
        /// check that note.
        /// </summary>
        [Column]
        public int? IdNotaDeDebito { get => _idNotaDeDebito; set { if (Equals(_idNotaDeDebito, value)) return; _idNotaDeDebito = value; NotifyPropertyChanged(nameof(IdNotaDeDebito)); } }

        [Column]
        public int? IdPesagem { get => _idPesagem; set { if (Equals(_idPesagem, value)) return; _idPesagem = value; NotifyPropertyChanged(nameof(IdPesagem)); } }

        [Column]
        public int? IdRemetente { get => _idRemetente; set { if (Equals(_idRemetente, value)) return; _idRemetente = value; NotifyPropertyChanged(nameof(IdRemetente)); } }

        [Column]
        public int IdTipoDeEntrada { get => _idTipoDeEntrada; set { if (_idTipoDeEntrada == value) return; _idTipoDeEntrada = value; NotifyPropertyChanged(nameof(IdTipoDeEntrada)); } }

        [Column]
        public int? IdUnidadeDeNegocio { get => _idUnidadeDeNegocio; set { if (Equals(_idUnidadeDeNegocio, value)) return; _idUnidadeDeNegocio = value; NotifyPropertyChanged(nameof(IdUnidadeDeNegocio)); } }

        /// <summary>
        /// IdNotaMae is a nullable id of another note: null means no link, and the value is never
        /// compared with this note's own Id.
        /// </summary>
        [Column]
        public int? IdNotaMae { get => _idNotaMae; set { if (Equals(_idNotaMae, value)) return; _idNotaMae = value; NotifyPropertyChanged(nameof(IdNotaMae)); } }

        /// <summary>
        /// ModalidadeFrete is a nullable int with no range check, and null is kept apart from 0.
        /// </summary>
        [Column]
        public int? ModalidadeFrete { get => _modalidadeFrete; set { if (Equals(_modalidadeFrete, value)) return; _modalidadeFrete = value; NotifyPropertyChanged(nameof(ModalidadeFrete)); } }

        [Column]
        public string NaturezaDaOperacao { get => _naturezaDaOperacao; set { if (String.Equals(_naturezaDaOperacao, value, StringComparison.Ordinal)) return; _naturezaDaOperacao = value; NotifyPropertyChanged(nameof(NaturezaDaOperacao)); } }

        /// <summary>
        /// NumeroNotaFiscal is an int, so leading zeros of the printed number are not kept, unlike
        /// SerieNotaFiscal, which is text. No uniqueness is checked here.
        /// </summary>
        [Column]
        public int NumeroNotaFiscal { get => _numeroNotaFiscal; set { if (_numeroNotaFiscal == value) return; _numeroNotaFiscal = value; NotifyPropertyChanged(nameof(NumeroNotaFiscal)); } }

        /// <summary>
        /// Observacao is separate from InformacoesComplementares, and neither is copied into the
        /// other.
        /// </summary>
        [Column]
        public string Observacao { get => _observacao; set { if (String.Equals(_observacao, value, StringComparison.Ordinal)) return; _observacao = value; NotifyPropertyChanged(nameof(Observacao)); } }

        [Column]
        public string InformacoesComplementares { get => _informacoesComplementares; set { if (String.Equals(_informacoesComplementares, value, StringComparison.Ordinal)) return; _informacoesComplementares = value; NotifyPropertyChanged(nameof(InformacoesComplementares)); } }

        [Column]
        public string SerieNotaFiscal { get => _serieNotaFiscal; set { if (String.Equals(_serieNotaFiscal, value, StringComparison.Ordinal)) return; _serieNotaFiscal = value; NotifyPropertyChanged(nameof(SerieNotaFiscal)); } }

        /// <summary>
        /// The state code is stored exactly as given: "sp" and "SP" are different values under the
        /// ordinal test, and no length check is made.
        /// </summary>
        [Column]
        public string SiglaDoEstadoDeOrigem { get => _siglaDoEstadoDeOrigem; set { if (String.Equals(_siglaDoEstadoDeOrigem, value, StringComparison.Ordinal)) return; _siglaDoEstadoDeOrigem = value; NotifyPropertyChanged(nameof(SiglaDoEstadoDeOrigem)); } }

        [Column]
        public string SiglaDoEstadoDeDestino { get => _siglaDoEstadoDeDestino; set { if (String.Equals(_siglaDoEstadoDeDestino, value, StringComparison.Ordinal)) return; _siglaDoEstadoDeDestino = value; NotifyPropertyChanged(nameof(SiglaDoEstadoDeDestino)); } }

        /// <summary>
        /// SituacaoDeCompraSemOrdem is a nullable int: null and each number are distinct states to
        /// the setter, with no range check.
        /// </summary>
        [Column]
        public int? SituacaoDeCompraSemOrdem { get => _situacaoDeCompraSemOrdem; set { if (Equals(_situacaoDeCompraSemOrdem, value)) return; _situacaoDeCompraSemOrdem = value; NotifyPropertyChanged(nameof(SituacaoDeCompraSemOrdem)); } }

        /// <summary>
        /// Tag1 is free text compared ordinally, and any value, null included, is stored.
        /// </summary>
        [Column]
        public string Tag1 { get => _tag1; set { if (String.Equals(_tag1, value, StringComparison.Ordinal)) return; _tag1 = value; NotifyPropertyChanged(nameof(Tag1)); } }

        [Column]
        public int TipoDeOperacao { get => _tipoDeOperacao; set { if (_tipoDeOperacao == value) return; _tipoDeOperacao = value; NotifyPropertyChanged(nameof(TipoDeOperacao)); } }

        /// <summary>
        /// decimal == ignores scale: with 10.5 stored, assigning 10.50 returns early. Negative
        /// discounts are accepted.
        /// </summary>
        [Column]
        public decimal ValorDoDesconto { get => _valorDoDesconto; set { if (_valorDoDesconto == value) return; _valorDoDesconto = value; NotifyPropertyChanged(nameof(ValorDoDesconto)); } }

        [Column]
        public decimal ValorImpostosARecuperar { get => _valorImpostosARecuperar; set { if (_valorImpostosARecuperar == value) return; _valorImpostosARecuperar = value; NotifyPropertyChanged(nameof(ValorImpostosARecuperar)); } }

        /// <summary>
        /// ValorLiquido is stored independently of ValorTotalDosProdutos, ValorDoDesconto and the
        /// retention totals, and the class never recomputes it when they change.
        /// </summary>
        [Column]
        public decimal ValorLiquido { get => _valorLiquido; set { if (_valorLiquido == value) return; _valorLiquido = value; NotifyPropertyChanged(nameof(ValorLiquido)); } }

        /// <summary>
        /// This column is separate from ValorTotalDasRetencoes, and setting one leaves the other
        /// unchanged.
        /// </summary>
        [Column]
        public decimal ValorTotalDasRetencoesPersistidas { get => _valorTotalDasRetencoesPersistidas; set { if (_valorTotalDasRetencoesPersistidas == value) return; _valorTotalDasRetencoesPersistidas = value; NotifyPropertyChanged(nameof(ValorTotalDasRetencoesPersistidas)); } }

        [Column]
        public decimal ValorTotalDosProdutos { get => _valorTotalDosProdutos; set { if (_valorTotalDosProdutos == value) return; _valorTotalDosProdutos = value; NotifyPropertyChanged(nameof(ValorTotalDosProdutos)); } }

        /// <summary>
        /// The value is held as one text field that the class never parses. Malformed content is
        /// stored as given, and only the ordinal text comparison decides whether it changed.
        /// </summary>
        [Column]
        public string ClassificacaoContabilDoDesconto { get => _classificacaoContabilDoDesconto; set { if (String.Equals(_classificacaoContabilDoDesconto, value, StringComparison.Ordinal)) return; _classificacaoContabilDoDesconto = value; NotifyPropertyChanged(nameof(ClassificacaoContabilDoDesconto)); } }

        [Column]
        public string ClassificacaoContabilDoCredito { get => _classificacaoContabilDoCredito; set { if (String.Equals(_classificacaoContabilDoCredito, value, StringComparison.Ordinal)) return; _classificacaoContabilDoCredito = value; NotifyPropertyChanged(nameof(ClassificacaoContabilDoCredito)); } }

        /// <summary>
        /// PercentagemTotalDasRetencoes is not derived from the base or the total below, and
        /// nothing here checks that the base and percentage agree with ValorTotalDasRetencoes.
        /// </summary>
        [Column]
        public decimal PercentagemTotalDasRetencoes { get => _percentagemTotalDasRetencoes; set { if (_percentagemTotalDasRetencoes == value) return; _percentagemTotalDasRetencoes = value; NotifyPropertyChanged(nameof(PercentagemTotalDasRetencoes)); } }

        [Column]
        public decimal ValorDaBaseDeCalculoDasRetencoes { get => _valorDaBaseDeCalculoDasRetencoes; set { if (_valorDaBaseDeCalculoDasRetencoes == value) return; _valorDaBaseDeCalculoDasRetencoes = value; NotifyPropertyChanged(nameof(ValorDaBaseDeCalculoDasRetencoes)); } }

        [Column]
        public decimal ValorTotalDasRetencoes { get => _valorTotalDasRetencoes; set { if (_valorTotalDasRetencoes == value) return; _valorTotalDasRetencoes = value; NotifyPropertyChanged(nameof(ValorTotalDasRetencoes)); } }
    }
}
