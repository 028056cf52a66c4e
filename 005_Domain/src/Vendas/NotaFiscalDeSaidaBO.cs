/*
 * Holds the header of an outgoing invoice as an object that raises change notices. It keeps dates,
 * number and series, totals, access key, status fields for the tax authority (Sefaz), transport
 * data and the ids of related records. Every setter compares the stored value with the new one and
 * returns without effect when they are equal; otherwise it stores the value and raises
 * OnPropertyChanged with a cached event-args instance. Setters of related-record ids also drop the
 * matching cached object and announce both the object and the id. Most object getters load lazily
 * through the shared repositorio, cache the result, and throw when the lookup finds nothing.
 */
namespace Domain.Vendas
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    public partial class NotaFiscalDeSaidaBO : BasicBO
    {
        /// <summary>
        /// Key of the company read by the Empresa getter; it must name an existing company before
        /// Empresa is read, or that getter throws.
        /// </summary>
        private int idEmpresa;

        /// <summary>
        /// Key handed to TipoDeNotaFiscalDeSaidaVO.Tipo by the Tipo getter; a value that lookup
        /// returns null for makes Tipo throw.
        /// </summary>
        private int idTipo;

        /// <summary>
        /// Key used by the NaturezaDeOperacao getter; unlike the nullable keys below, there is no
        /// "none" state, so the getter always queries and throws on a miss.
        /// </summary>
        private int idNaturezaDeOperacao;

        /// <summary>
        /// Key used by the Cliente getter against ClientesFornecedores; the same lookup also serves
        /// LocalDeEntrega and Transportadora with their own keys.
        /// </summary>
        private int idCliente;

        /// <summary>
        /// Nullable key; while null the AnoAgricola getter returns null without querying, and once
        /// set it must match a record or the getter throws.
        /// </summary>
        private int? idAnoAgricola;

        /// <summary>
        /// Nullable key read by the InscricaoEstadual getter; null short-circuits that getter to
        /// null before its cache is even consulted.
        /// </summary>
        private int? idInscricaoEstadual;

        /// <summary>
        /// Nullable key for the trailer's state; null makes UnidadeDaFederacaoDoReboque return
        /// null, any other value must exist in UnidadesDaFederacao.
        /// </summary>
        private int? idUnidadeDaFederacaoDoReboque;

        /// <summary>
        /// Nullable key for the vehicle's state, handled like the trailer's key but with its own
        /// cache and its own query.
        /// </summary>
        private int? idUnidadeDaFederacaoDoVeiculo;

        /// <summary>
        /// Nullable key of the sales order; null means the Pedido getter returns null, a value with
        /// no matching order makes it throw with the id in the message.
        /// </summary>
        private int? idPedido;

        /// <summary>
        /// Nullable key read by the Pesagem getter; null yields null, a missing record throws.
        /// </summary>
        private int? idPesagem;

        /// <summary>
        /// Nullable key of the delivery location, looked up in the same client/supplier set as the
        /// customer.
        /// </summary>
        private int? idLocalDeEntrega;

        /// <summary>
        /// Nullable key of the carrier, also looked up in ClientesFornecedores.
        /// </summary>
        private int? idTransportadora;

        /// <summary>
        /// Cache for Empresa; null means "not loaded yet", and the IdEmpresa setter resets it so
        /// the next read queries again.
        /// </summary>
        private Domain.ContabilidadeGerencial.EmpresaBO empresa;

        /// <summary>
        /// Cache for Tipo, filled from a static lookup rather than the repository; reset by the
        /// IdTipo setter.
        /// </summary>
        private Constants.VO.TipoDeNotaFiscalDeSaidaVO tipo;

        /// <summary>
        /// Cache for NaturezaDeOperacao; reset whenever IdNaturezaDeOperacao changes.
        /// </summary>
        private NaturezaDeOperacaoBO naturezaDeOperacao;

        /// <summary>
        /// Cache for Cliente; reset whenever IdCliente changes.
        /// </summary>
        private Domain.Financeiro.ClienteFornecedorBO cliente;

        /// <summary>
        /// Cache for AnoAgricola; stays null while idAnoAgricola is null.
        /// </summary>
        private Domain.ContabilidadeGerencial.AnoAgricolaBO anoAgricola;

        /// <summary>
        /// Cache for InscricaoEstadual; ignored by the getter while idInscricaoEstadual is null.
        /// </summary>
        private InscricaoEstadualBO inscricaoEstadual;

        /// <summary>
        /// Cache for the vehicle's state, reset by IdUnidadeDaFederacaoDoVeiculo.
        /// </summary>
        private Domain.Financeiro.UnidadeDaFederacaoBO unidadeDaFederacaoDoVeiculo;

        /// <summary>
        /// Cache for the trailer's state, reset by IdUnidadeDaFederacaoDoReboque.
        /// </summary>
        private Domain.Financeiro.UnidadeDaFederacaoBO unidadeDaFederacaoDoReboque;

        /// <summary>
        /// Cache for Pedido, reset by IdPedido.
        /// </summary>
        private PedidoDeVendaBO pedido;

        /// <summary>
        /// Cache for ConfirmacaoDeEntrega, keyed on this invoice's own Id; no setter in this code
        /// resets it, so once loaded it is kept for the object's lifetime.
        /// </summary>
        private ConfirmacaoDeEntregaBO confirmacaoDeEntrega;

        /// <summary>
        /// Cache for Pesagem, reset by IdPesagem.
        /// </summary>
        private Domain.Estoques.PesagemBO pesagem;

        /// <summary>
        /// Cache for the account found by the fixed parameter name "CONTA_CONTABIL_CMV"; it depends
        /// on no field here, so nothing resets it.
        /// </summary>
        private Domain.ContabilidadeGerencial.ContaContabilBO contaCmvGeral;

        /// <summary>
        /// Cache for LocalDeEntrega, reset by IdLocalDeEntrega.
        /// </summary>
        private Domain.Financeiro.ClienteFornecedorBO localDeEntrega;

        /// <summary>
        /// Cache for Transportadora, reset by IdTransportadora.
        /// </summary>
        private Domain.Financeiro.ClienteFornecedorBO transportadora;

        private List<FaturaBO> faturas;

        private NotaFiscalDeSaidaBO.IBSCBSTotBO ibsCbsTot;

        private List<Domain.Estoques.MovimentoDeEstoqueBO> movimentosDeEstoque;

        private System.DateTime dataDeEmissao;

        private System.DateTime dataDeSaida;

        private System.DateTime? dataDeCarregamento;

        private System.DateTime? dataPrevistaDeEntrega;

        private string numeroNotaFiscal;

        private string serieNotaFiscal;

        private decimal valorTotalDosProdutos;

        private decimal valorAcrescimosEDescontos;

        private decimal valorLiquido;

        private string chaveDeAcesso;

        private string observacoes;

        private bool dispensaConfirmacao;

        private string arquivoXml;

        private string numeroReciboSefaz;

        private string codigoSituacaoSefaz;

        private string motivoRejeicaoSefaz;

        /// <summary>
        /// Plain int whose changes are announced together with IsSaida and IsEntrada, so anything
        /// bound to those two names is told to re-read them.
        /// </summary>
        private int tipoDeNotaFiscal;

        /// <summary>
        /// Nullable value whose changes also announce IsDevolucao and
        /// IsDevolucaoDeAtivoImobilizado.
        /// </summary>
        private int? finalidade;

        private int? isConsumidorFinal;

        private string informacoesAdicionaisFisco;

        private string informacoesComplementares;

        private string placaDoVeiculo;

        private string placaDoReboque;

        private int? modalidadeFrete;

        private string situacaoNFe;

        private decimal valorTotalDasRetencoes;

        private decimal valorTotalParaRecebimento;

        /// <summary>
        /// Text form of the data; the setters here keep it and dadosAgropecuarios independent, so
        /// setting one leaves the other as it was.
        /// </summary>
        private string dadosAgropecuariosSerializados;

        /// <summary>
        /// Object form of the same data; comparisons on set use object.Equals, see
        /// DadosAgropecuarios.
        /// </summary>
        private NotaFiscalDeSaidaBO.DadosAgropecuariosNFeBO dadosAgropecuarios;

        /// <summary>
        /// Setters in this class share one pattern: compare, return on equal, store, notify.
        /// Skipping the notify on equal values keeps bindings from re-reading or looping when they
        /// write back an unchanged value.
        /// </summary>
        public System.DateTime DataDeEmissao
        {
            get
            {
                return this.dataDeEmissao;
            }
            set
            {
                NotaFiscalDeSaidaBO notaFiscalDeSaidaBO = this;
                // DateTime.Equals compares ticks only, ignoring Kind; assigning the same instant
                // with a different Kind counts as no change, so the old Kind is kept and nothing
                // is raised.
                if (System.DateTime.Equals(this.dataDeEmissao, value))
                {
                    return;
                }
                this.dataDeEmissao = value;
                notaFiscalDeSaidaBO.OnPropertyChanged(Domain.Vendas.PropertyChangedEventArgsCache.DataDeEmissao);
            }
        }

        public System.DateTime DataDeSaida
        {
            get
            {
                return this.dataDeSaida;
            }
            set
            {
                NotaFiscalDeSaidaBO notaFiscalDeSaidaBO = this;
                if (System.DateTime.Equals(this.dataDeSaida, value))
                {
                    return;
                }
                this.dataDeSaida = value;
                notaFiscalDeSaidaBO.OnPropertyChanged(Domain.Vendas.PropertyChangedEventArgsCache.DataDeSaida);
            }
        }

        public System.DateTime? DataDeCarregamento
        {
            get
            {
                return this.dataDeCarregamento;
            }
            set
            {
                NotaFiscalDeSaidaBO notaFiscalDeSaidaBO = this;
                // Nullable.Equals treats two nulls as equal and null versus any date as different.
                // Setting null to null raises nothing; setting null to a date, or a date to null,
                // raises DataDeCarregamento.
                if (System.Nullable.Equals<System.DateTime>(this.dataDeCarregamento, value))
                {
                    return;
                }
                this.dataDeCarregamento = value;
                notaFiscalDeSaidaBO.OnPropertyChanged(Domain.Vendas.PropertyChangedEventArgsCache.DataDeCarregamento);
            }
        }

        public System.DateTime? DataPrevistaDeEntrega
        {
            get
            {
                return this.dataPrevistaDeEntrega;
            }
            set
            {
                NotaFiscalDeSaidaBO notaFiscalDeSaidaBO = this;
                if (System.Nullable.Equals<System.DateTime>(this.dataPrevistaDeEntrega, value))
                {
                    return;
                }
                this.dataPrevistaDeEntrega = value;
                notaFiscalDeSaidaBO.OnPropertyChanged(Domain.Vendas.PropertyChangedEventArgsCache.DataPrevistaDeEntrega);
            }
        }

        /// <summary>
        /// Ordinal comparison is case- and culture-sensitive per character, so "a1" to "A1" counts
        /// as a change and is announced. Null and the empty string are not equal, so swapping
        /// between them also raises a notice.
        /// </summary>
        public string NumeroNotaFiscal
        {
            get
            {
                return this.numeroNotaFiscal;
            }
            set
            {
                NotaFiscalDeSaidaBO notaFiscalDeSaidaBO = this;
                if (string.Equals(this.numeroNotaFiscal, value, System.StringComparison.Ordinal))
                {
                    return;
                }
                this.numeroNotaFiscal = value;
                notaFiscalDeSaidaBO.OnPropertyChanged(Domain.Vendas.PropertyChangedEventArgsCache.NumeroNotaFiscal);
            }
        }

        public string SerieNotaFiscal
        {
            get
            {
                return this.serieNotaFiscal;
            }
            set
            {
                NotaFiscalDeSaidaBO notaFiscalDeSaidaBO = this;
                if (string.Equals(this.serieNotaFiscal, value, System.StringComparison.Ordinal))
                {
                    return;
                }
                this.serieNotaFiscal = value;
                notaFiscalDeSaidaBO.OnPropertyChanged(Domain.Vendas.PropertyChangedEventArgsCache.SerieNotaFiscal);
            }
        }

        public int IdEmpresa
        {
            get
            {
                return this.idEmpresa;
            }
            set
            {
                NotaFiscalDeSaidaBO notaFiscalDeSaidaBO = this;
                // Id setters compare first so an unchanged id keeps its cached related object; the
                // reload only happens when the key really moves.
                if (this.idEmpresa == value)
                {
                    return;
                }
                this.idEmpresa = value;
                // Both the object and its id are announced, since bindings may target either. The
                // cached company is dropped first, so that the next Empresa read, a listener's
                // included, queries the new id. For example, changing 3 to 8 raises Empresa and
                // IdEmpresa, and the next read loads company 8. Setting the same value keeps the
                // cached company.
                this.empresa = null;
                notaFiscalDeSaidaBO.OnPropertyChanged(Domain.Vendas.PropertyChangedEventArgsCache.Empresa);
                notaFiscalDeSaidaBO.OnPropertyChanged(Domain.Vendas.PropertyChangedEventArgsCache.IdEmpresa);
            }
        }

        public int IdCliente
        {
            get
            {
                return this.idCliente;
            }
            set
            {
                NotaFiscalDeSaidaBO notaFiscalDeSaidaBO = this;
                if (this.idCliente == value)
                {
                    return;
                }
                // The cached customer is cleared after both notices. A listener that reads Cliente
                // while handling them still gets the object cached for the previous id; reads
                // after the setter returns query the new id. For example, 5 to 9 raises Cliente
                // and IdCliente, then a later Cliente read loads customer 9.
                this.idCliente = value;
                notaFiscalDeSaidaBO.OnPropertyChanged(Domain.Vendas.PropertyChangedEventArgsCache.Cliente);
                notaFiscalDeSaidaBO.OnPropertyChanged(Domain.Vendas.PropertyChangedEventArgsCache.IdCliente);
                this.cliente = null;
            }
        }

        /// <summary>
        /// decimal.Equals compares numeric value, not scale: with 1.0 stored, assigning 1.00
        /// returns early, no notice is raised and the stored value keeps its original scale.
        /// </summary>
        public decimal ValorTotalDosProdutos
        {
            get
            {
                return this.valorTotalDosProdutos;
            }
            set
            {
                NotaFiscalDeSaidaBO notaFiscalDeSaidaBO = this;
                if (decimal.Equals(this.valorTotalDosProdutos, value))
                {
                    return;
                }
                this.valorTotalDosProdutos = value;
                notaFiscalDeSaidaBO.OnPropertyChanged(Domain.Vendas.PropertyChangedEventArgsCache.ValorTotalDosProdutos);
            }
        }

        public decimal ValorAcrescimosEDescontos
        {
            get
            {
                return this.valorAcrescimosEDescontos;
            }
            set
            {
                NotaFiscalDeSaidaBO notaFiscalDeSaidaBO = this;
                if (decimal.Equals(this.valorAcrescimosEDescontos, value))
                {
                    return;
                }
                this.valorAcrescimosEDescontos = value;
                notaFiscalDeSaidaBO.OnPropertyChanged(Domain.Vendas.PropertyChangedEventArgsCache.ValorAcrescimosEDescontos);
            }
        }

        /// <summary>
        /// Stored as given; no setter shown here derives it from ValorTotalDosProdutos and
        /// ValorAcrescimosEDescontos, so callers keep the three consistent.
        /// </summary>
        public decimal ValorLiquido
        {
            get
            {
                return this.valorLiquido;
            }
            set
            {
                NotaFiscalDeSaidaBO notaFiscalDeSaidaBO = this;
                if (decimal.Equals(this.valorLiquido, value))
                {
                    return;
                }
                this.valorLiquido = value;
                notaFiscalDeSaidaBO.OnPropertyChanged(Domain.Vendas.PropertyChangedEventArgsCache.ValorLiquido);
            }
        }

        /// <summary>
        /// Same ordinal, null-aware comparison as the other string setters.
        /// </summary>
        public string ChaveDeAcesso
        {
            get
            {
                return this.chaveDeAcesso;
            }
            set
            {
                NotaFiscalDeSaidaBO notaFiscalDeSaidaBO = this;
                if (string.Equals(this.chaveDeAcesso, value, System.StringComparison.Ordinal))
                {
                    return;
                }
                this.chaveDeAcesso = value;
                notaFiscalDeSaidaBO.OnPropertyChanged(Domain.Vendas.PropertyChangedEventArgsCache.ChaveDeAcesso);
            }
        }

        public int IdNaturezaDeOperacao
        {
            get
            {
                return this.idNaturezaDeOperacao;
            }
            set
            {
                NotaFiscalDeSaidaBO notaFiscalDeSaidaBO = this;
                if (this.idNaturezaDeOperacao == value)
                {
                    return;
                }
                // As with IdCliente, the cache is cleared after the notices are raised, so the
                // next read after the setter returns queries the new natureza.
                this.idNaturezaDeOperacao = value;
                notaFiscalDeSaidaBO.OnPropertyChanged(Domain.Vendas.PropertyChangedEventArgsCache.NaturezaDeOperacao);
                notaFiscalDeSaidaBO.OnPropertyChanged(Domain.Vendas.PropertyChangedEventArgsCache.IdNaturezaDeOperacao);
                this.naturezaDeOperacao = null;
            }
        }

        public string Observacoes
        {
            get
            {
                return this.observacoes;
            }
            set
            {
                NotaFiscalDeSaidaBO notaFiscalDeSaidaBO = this;
                if (string.Equals(this.observacoes, value, System.StringComparison.Ordinal))
                {
                    return;
                }
                this.observacoes = value;
                notaFiscalDeSaidaBO.OnPropertyChanged(Domain.Vendas.PropertyChangedEventArgsCache.Observacoes);
            }
        }

        public int? IdAnoAgricola
        {
            get
            {
                return this.idAnoAgricola;
            }
            set
            {
                NotaFiscalDeSaidaBO notaFiscalDeSaidaBO = this;
                // Nullable id comparison: null to null is no change, null to 4 or 4 to null is
                // one, and each change also empties the cached AnoAgricola.
                if (System.Nullable.Equals<int>(this.idAnoAgricola, value))
                {
                    return;
                }
                this.idAnoAgricola = value;
                notaFiscalDeSaidaBO.OnPropertyChanged(Domain.Vendas.PropertyChangedEventArgsCache.AnoAgricola);
                notaFiscalDeSaidaBO.OnPropertyChanged(Domain.Vendas.PropertyChangedEventArgsCache.IdAnoAgricola);
                this.anoAgricola = null;
            }
        }

        public int? IdInscricaoEstadual
        {
            get
            {
                return this.idInscricaoEstadual;
            }
            set
            {
                NotaFiscalDeSaidaBO notaFiscalDeSaidaBO = this;
                if (System.Nullable.Equals<int>(this.idInscricaoEstadual, value))
                {
                    return;
                }
                // After this, InscricaoEstadual returns null at once if the new value is null, and
                // otherwise queries the new id on its next read.
                this.idInscricaoEstadual = value;
                notaFiscalDeSaidaBO.OnPropertyChanged(Domain.Vendas.PropertyChangedEventArgsCache.InscricaoEstadual);
                notaFiscalDeSaidaBO.OnPropertyChanged(Domain.Vendas.PropertyChangedEventArgsCache.IdInscricaoEstadual);
                this.inscricaoEstadual = null;
            }
        }

        public int? IdPesagem
        {
            get
            {
                return this.idPesagem;
            }
            set
            {
                NotaFiscalDeSaidaBO notaFiscalDeSaidaBO = this;
                if (System.Nullable.Equals<int>(this.idPesagem, value))
                {
                    return;
                }
                // Changing the key clears the cached weighing so Pesagem reloads; setting the same
                // key keeps the loaded object.
                this.idPesagem = value;
                notaFiscalDeSaidaBO.OnPropertyChanged(Domain.Vendas.PropertyChangedEventArgsCache.Pesagem);
                notaFiscalDeSaidaBO.OnPropertyChanged(Domain.Vendas.PropertyChangedEventArgsCache.IdPesagem);
                this.pesagem = null;
            }
        }

        public int IdTipo
        {
            get
            {
                return this.idTipo;
            }
            set
            {
                NotaFiscalDeSaidaBO notaFiscalDeSaidaBO = this;
                if (this.idTipo == value)
                {
                    return;
                }
                // Three names are announced: Tipo, IsNotaFiscalFatura and IdTipo, so anything
                // bound to IsNotaFiscalFatura is also told to re-read when the type changes. The
                // cached Tipo is cleared last.
                this.idTipo = value;
                notaFiscalDeSaidaBO.OnPropertyChanged(Domain.Vendas.PropertyChangedEventArgsCache.Tipo);
                notaFiscalDeSaidaBO.OnPropertyChanged(Domain.Vendas.PropertyChangedEventArgsCache.IsNotaFiscalFatura);
                notaFiscalDeSaidaBO.OnPropertyChanged(Domain.Vendas.PropertyChangedEventArgsCache.IdTipo);
                this.tipo = null;
            }
        }

        public bool DispensaConfirmacao
        {
            get
            {
                return this.dispensaConfirmacao;
            }
            set
            {
                NotaFiscalDeSaidaBO notaFiscalDeSaidaBO = this;
                if (this.dispensaConfirmacao == value)
                {
                    return;
                }
                // Announces ConfirmacaoDeEntrega as well, since that getter consults this flag.
                // The cached confirmation is not touched here, and the getter checks its cache
                // before the flag, so a confirmation already loaded keeps being returned after the
                // flag is set.
                this.dispensaConfirmacao = value;
                notaFiscalDeSaidaBO.OnPropertyChanged(Domain.Vendas.PropertyChangedEventArgsCache.ConfirmacaoDeEntrega);
                notaFiscalDeSaidaBO.OnPropertyChanged(Domain.Vendas.PropertyChangedEventArgsCache.DispensaConfirmacao);
            }
        }

        public string ArquivoXml
        {
            get
            {
                return this.arquivoXml;
            }
            set
            {
                NotaFiscalDeSaidaBO notaFiscalDeSaidaBO = this;
                // The whole XML text is compared ordinally on each assignment, so the cost of the
                // check grows with the document length.
                if (string.Equals(this.arquivoXml, value, System.StringComparison.Ordinal))
                {
                    return;
                }
                this.arquivoXml = value;
                notaFiscalDeSaidaBO.OnPropertyChanged(Domain.Vendas.PropertyChangedEventArgsCache.ArquivoXml);
            }
        }

        public string NumeroReciboSefaz
        {
            get
            {
                return this.numeroReciboSefaz;
            }
            set
            {
                NotaFiscalDeSaidaBO notaFiscalDeSaidaBO = this;
                // Sefaz receipt, status code and rejection reason are three independent strings;
                // setting one raises only its own notice.
                if (string.Equals(this.numeroReciboSefaz, value, System.StringComparison.Ordinal))
                {
                    return;
                }
                this.numeroReciboSefaz = value;
                notaFiscalDeSaidaBO.OnPropertyChanged(Domain.Vendas.PropertyChangedEventArgsCache.NumeroReciboSefaz);
            }
        }

        public string CodigoSituacaoSefaz
        {
            get
            {
                return this.codigoSituacaoSefaz;
            }
            set
            {
                NotaFiscalDeSaidaBO notaFiscalDeSaidaBO = this;
                if (string.Equals(this.codigoSituacaoSefaz, value, System.StringComparison.Ordinal))
                {
                    return;
                }
                this.codigoSituacaoSefaz = value;
                notaFiscalDeSaidaBO.OnPropertyChanged(Domain.Vendas.PropertyChangedEventArgsCache.CodigoSituacaoSefaz);
            }
        }

        public string MotivoRejeicaoSefaz
        {
            get
            {
                return this.motivoRejeicaoSefaz;
            }
            set
            {
                NotaFiscalDeSaidaBO notaFiscalDeSaidaBO = this;
                if (string.Equals(this.motivoRejeicaoSefaz, value, System.StringComparison.Ordinal))
                {
                    return;
                }
                this.motivoRejeicaoSefaz = value;
                notaFiscalDeSaidaBO.OnPropertyChanged(Domain.Vendas.PropertyChangedEventArgsCache.MotivoRejeicaoSefaz);
            }
        }

        public int TipoDeNotaFiscal
        {
            get
            {
                return this.tipoDeNotaFiscal;
            }
            set
            {
                NotaFiscalDeSaidaBO notaFiscalDeSaidaBO = this;
                if (this.tipoDeNotaFiscal == value)
                {
                    return;
                }
                // Stores the new kind, then announces IsSaida and IsEntrada before
                // TipoDeNotaFiscal itself.
                this.tipoDeNotaFiscal = value;
                notaFiscalDeSaidaBO.OnPropertyChanged(Domain.Vendas.PropertyChangedEventArgsCache.IsSaida);
                notaFiscalDeSaidaBO.OnPropertyChanged(Domain.Vendas.PropertyChangedEventArgsCache.IsEntrada);
                notaFiscalDeSaidaBO.OnPropertyChanged(Domain.Vendas.PropertyChangedEventArgsCache.TipoDeNotaFiscal);
            }
        }

        public int? Finalidade
        {
            get
            {
                return this.finalidade;
            }
            set
            {
                NotaFiscalDeSaidaBO notaFiscalDeSaidaBO = this;
                if (System.Nullable.Equals<int>(this.finalidade, value))
                {
                    return;
                }
                // Announces the two return-related names before Finalidade; a change from null to
                // a value, or back, counts as a change like any other.
                this.finalidade = value;
                notaFiscalDeSaidaBO.OnPropertyChanged(Domain.Vendas.PropertyChangedEventArgsCache.IsDevolucao);
                notaFiscalDeSaidaBO.OnPropertyChanged(Domain.Vendas.PropertyChangedEventArgsCache.IsDevolucaoDeAtivoImobilizado);
                notaFiscalDeSaidaBO.OnPropertyChanged(Domain.Vendas.PropertyChangedEventArgsCache.Finalidade);
            }
        }

        public int? IsConsumidorFinal
        {
            get
            {
                return this.isConsumidorFinal;
            }
            set
            {
                NotaFiscalDeSaidaBO notaFiscalDeSaidaBO = this;
                // Nullable int comparison, so null and 0 are different values here and switching
                // between them raises a notice.
                if (System.Nullable.Equals<int>(this.isConsumidorFinal, value))
                {
                    return;
                }
                this.isConsumidorFinal = value;
                notaFiscalDeSaidaBO.OnPropertyChanged(Domain.Vendas.PropertyChangedEventArgsCache.IsConsumidorFinal);
            }
        }

        public string InformacoesAdicionaisFisco
        {
            get
            {
                return this.informacoesAdicionaisFisco;
            }
            set
            {
                NotaFiscalDeSaidaBO notaFiscalDeSaidaBO = this;
                if (string.Equals(this.informacoesAdicionaisFisco, value, System.StringComparison.Ordinal))
                {
                    return;
                }
                this.informacoesAdicionaisFisco = value;
                notaFiscalDeSaidaBO.OnPropertyChanged(Domain.Vendas.PropertyChangedEventArgsCache.InformacoesAdicionaisFisco);
            }
        }

        public string InformacoesComplementares
        {
            get
            {
                return this.informacoesComplementares;
            }
            set
            {
                NotaFiscalDeSaidaBO notaFiscalDeSaidaBO = this;
                if (string.Equals(this.informacoesComplementares, value, System.StringComparison.Ordinal))
                {
                    return;
                }
                this.informacoesComplementares = value;
                notaFiscalDeSaidaBO.OnPropertyChanged(Domain.Vendas.PropertyChangedEventArgsCache.InformacoesComplementares);
            }
        }

        public int? IdTransportadora
        {
            get
            {
                return this.idTransportadora;
            }
            set
            {
                NotaFiscalDeSaidaBO notaFiscalDeSaidaBO = this;
                if (System.Nullable.Equals<int>(this.idTransportadora, value))
                {
                    return;
                }
                // The carrier cache is dropped after the notices, so the next Transportadora read
                // after the setter returns queries ClientesFornecedores with the new key.
                this.idTransportadora = value;
                notaFiscalDeSaidaBO.OnPropertyChanged(Domain.Vendas.PropertyChangedEventArgsCache.Transportadora);
                notaFiscalDeSaidaBO.OnPropertyChanged(Domain.Vendas.PropertyChangedEventArgsCache.IdTransportadora);
                this.transportadora = null;
            }
        }

        public string PlacaDoVeiculo
        {
            get
            {
                return this.placaDoVeiculo;
            }
            set
            {
                NotaFiscalDeSaidaBO notaFiscalDeSaidaBO = this;
                if (string.Equals(this.placaDoVeiculo, value, System.StringComparison.Ordinal))
                {
                    return;
                }
                this.placaDoVeiculo = value;
                notaFiscalDeSaidaBO.OnPropertyChanged(Domain.Vendas.PropertyChangedEventArgsCache.PlacaDoVeiculo);
            }
        }

        public int? IdUnidadeDaFederacaoDoVeiculo
        {
            get
            {
                return this.idUnidadeDaFederacaoDoVeiculo;
            }
            set
            {
                NotaFiscalDeSaidaBO notaFiscalDeSaidaBO = this;
                if (System.Nullable.Equals<int>(this.idUnidadeDaFederacaoDoVeiculo, value))
                {
                    return;
                }
                // Only the vehicle's state cache is cleared; the trailer's state is handled by its
                // own setter and cache.
                this.idUnidadeDaFederacaoDoVeiculo = value;
                notaFiscalDeSaidaBO.OnPropertyChanged(Domain.Vendas.PropertyChangedEventArgsCache.UnidadeDaFederacaoDoVeiculo);
                notaFiscalDeSaidaBO.OnPropertyChanged(Domain.Vendas.PropertyChangedEventArgsCache.IdUnidadeDaFederacaoDoVeiculo);
                this.unidadeDaFederacaoDoVeiculo = null;
            }
        }

        public string PlacaDoReboque
        {
            get
            {
                return this.placaDoReboque;
            }
            set
            {
                NotaFiscalDeSaidaBO notaFiscalDeSaidaBO = this;
                if (string.Equals(this.placaDoReboque, value, System.StringComparison.Ordinal))
                {
                    return;
                }
                this.placaDoReboque = value;
                notaFiscalDeSaidaBO.OnPropertyChanged(Domain.Vendas.PropertyChangedEventArgsCache.PlacaDoReboque);
            }
        }

        public int? IdUnidadeDaFederacaoDoReboque
        {
            get
            {
                return this.idUnidadeDaFederacaoDoReboque;
            }
            set
            {
                NotaFiscalDeSaidaBO notaFiscalDeSaidaBO = this;
                if (System.Nullable.Equals<int>(this.idUnidadeDaFederacaoDoReboque, value))
                {
                    return;
                }
                // Mirrors the vehicle setter for the trailer's state.
                this.idUnidadeDaFederacaoDoReboque = value;
                notaFiscalDeSaidaBO.OnPropertyChanged(Domain.Vendas.PropertyChangedEventArgsCache.UnidadeDaFederacaoDoReboque);
                notaFiscalDeSaidaBO.OnPropertyChanged(Domain.Vendas.PropertyChangedEventArgsCache.IdUnidadeDaFederacaoDoReboque);
                this.unidadeDaFederacaoDoReboque = null;
            }
        }

        public int? ModalidadeFrete
        {
            get
            {
                return this.modalidadeFrete;
            }
            set
            {
                NotaFiscalDeSaidaBO notaFiscalDeSaidaBO = this;
                if (System.Nullable.Equals<int>(this.modalidadeFrete, value))
                {
                    return;
                }
                this.modalidadeFrete = value;
                notaFiscalDeSaidaBO.OnPropertyChanged(Domain.Vendas.PropertyChangedEventArgsCache.ModalidadeFrete);
            }
        }

        public string SituacaoNFe
        {
            get
            {
                return this.situacaoNFe;
            }
            set
            {
                NotaFiscalDeSaidaBO notaFiscalDeSaidaBO = this;
                if (string.Equals(this.situacaoNFe, value, System.StringComparison.Ordinal))
                {
                    return;
                }
                this.situacaoNFe = value;
                notaFiscalDeSaidaBO.OnPropertyChanged(Domain.Vendas.PropertyChangedEventArgsCache.SituacaoNFe);
            }
        }

        public int? IdPedido
        {
            get
            {
                return this.idPedido;
            }
            set
            {
                NotaFiscalDeSaidaBO notaFiscalDeSaidaBO = this;
                if (System.Nullable.Equals<int>(this.idPedido, value))
                {
                    return;
                }
                // Clearing the cached order means the next Pedido read goes back to
                // PedidosDeVenda.ConsultaPedido with the new id, or returns null if the id is now
                // null.
                this.idPedido = value;
                notaFiscalDeSaidaBO.OnPropertyChanged(Domain.Vendas.PropertyChangedEventArgsCache.Pedido);
                notaFiscalDeSaidaBO.OnPropertyChanged(Domain.Vendas.PropertyChangedEventArgsCache.IdPedido);
                this.pedido = null;
            }
        }

        public int? IdLocalDeEntrega
        {
            get
            {
                return this.idLocalDeEntrega;
            }
            set
            {
                NotaFiscalDeSaidaBO notaFiscalDeSaidaBO = this;
                if (System.Nullable.Equals<int>(this.idLocalDeEntrega, value))
                {
                    return;
                }
                // The delivery location has its own cache, separate from Cliente, even when both
                // ids name the same record.
                this.idLocalDeEntrega = value;
                notaFiscalDeSaidaBO.OnPropertyChanged(Domain.Vendas.PropertyChangedEventArgsCache.LocalDeEntrega);
                notaFiscalDeSaidaBO.OnPropertyChanged(Domain.Vendas.PropertyChangedEventArgsCache.IdLocalDeEntrega);
                this.localDeEntrega = null;
            }
        }

        public decimal ValorTotalDasRetencoes
        {
            get
            {
                return this.valorTotalDasRetencoes;
            }
            set
            {
                NotaFiscalDeSaidaBO notaFiscalDeSaidaBO = this;
                if (decimal.Equals(this.valorTotalDasRetencoes, value))
                {
                    return;
                }
                // Stored and announced as given; nothing here recomputes ValorTotalParaRecebimento
                // from it.
                this.valorTotalDasRetencoes = value;
                notaFiscalDeSaidaBO.OnPropertyChanged(Domain.Vendas.PropertyChangedEventArgsCache.ValorTotalDasRetencoes);
            }
        }

        public decimal ValorTotalParaRecebimento
        {
            get
            {
                return this.valorTotalParaRecebimento;
            }
            set
            {
                NotaFiscalDeSaidaBO notaFiscalDeSaidaBO = this;
                if (decimal.Equals(this.valorTotalParaRecebimento, value))
                {
                    return;
                }
                this.valorTotalParaRecebimento = value;
                notaFiscalDeSaidaBO.OnPropertyChanged(Domain.Vendas.PropertyChangedEventArgsCache.ValorTotalParaRecebimento);
            }
        }

        public string DadosAgropecuariosSerializados
        {
            get
            {
                return this.dadosAgropecuariosSerializados;
            }
            set
            {
                NotaFiscalDeSaidaBO notaFiscalDeSaidaBO = this;
                if (string.Equals(this.dadosAgropecuariosSerializados, value, System.StringComparison.Ordinal))
                {
                    return;
                }
                this.dadosAgropecuariosSerializados = value;
                notaFiscalDeSaidaBO.OnPropertyChanged(Domain.Vendas.PropertyChangedEventArgsCache.DadosAgropecuariosSerializados);
            }
        }

        public NotaFiscalDeSaidaBO.DadosAgropecuariosNFeBO DadosAgropecuarios
        {
            get
            {
                return this.dadosAgropecuarios;
            }
            set
            {
                NotaFiscalDeSaidaBO notaFiscalDeSaidaBO = this;
                // object.Equals treats two nulls as equal and otherwise calls the stored object's
                // Equals, so whether a new instance with the same contents counts as a change
                // depends on how that type defines equality.
                if (object.Equals(this.dadosAgropecuarios, value))
                {
                    return;
                }
                this.dadosAgropecuarios = value;
                notaFiscalDeSaidaBO.OnPropertyChanged(Domain.Vendas.PropertyChangedEventArgsCache.DadosAgropecuarios);
            }
        }

        public Domain.ContabilidadeGerencial.EmpresaBO Empresa
        {
            get
            {
                if (this.empresa != null)
                {
                    return this.empresa;
                }
                // Loaded only when the cache is empty; the IdEmpresa setter is what empties it, so
                // reading Empresa repeatedly costs one query per distinct id.
                this.empresa = this.repositorio.Empresas.ConsultaEmpresa(this.idEmpresa);
                if (this.empresa == null)
                {
                    // A missing company is an error, not a null result; with idEmpresa 8 and no
                    // match the message reads "Empresa 8 não encontrado".
                    throw new System.Exception(string.Format("Empresa {0} não encontrado", this.idEmpresa));
                }
                Domain.ContabilidadeGerencial.EmpresaBO repositorio = this.empresa;
                // The loaded object keeps its own Repositorio if it already has one; only a null
                // Repositorio is filled with this object's, so lazy getters on the loaded object
                // can query too.
                repositorio.Repositorio = repositorio.Repositorio ?? this.repositorio;
                return this.empresa;
            }
        }

        public Constants.VO.TipoDeNotaFiscalDeSaidaVO Tipo
        {
            get
            {
                if (this.tipo != null)
                {
                    return this.tipo;
                }
                // Resolved from a static lookup, not the repository, so no Repositorio is handed
                // over and the result depends only on idTipo.
                this.tipo = Constants.VO.TipoDeNotaFiscalDeSaidaVO.Tipo(this.idTipo);
                if (this.tipo == null)
                {
                    throw new System.Exception("Tipo de nota não encontrado!");
                }
                return this.tipo;
            }
        }

        public NaturezaDeOperacaoBO NaturezaDeOperacao
        {
            get
            {
                if (this.naturezaDeOperacao != null)
                {
                    return this.naturezaDeOperacao;
                }
                // No null check on the id: the key is a plain int, so this always queries and any
                // id without a record throws below.
                this.naturezaDeOperacao = this.repositorio.NaturezasDeOperacoes.Consulta(this.idNaturezaDeOperacao);
                if (this.naturezaDeOperacao == null)
                {
                    throw new System.Exception("Natureza de operação não encontrada!");
                }
                NaturezaDeOperacaoBO repositorio = this.naturezaDeOperacao;
                repositorio.Repositorio = repositorio.Repositorio ?? this.repositorio;
                return this.naturezaDeOperacao;
            }
        }

        public Domain.Financeiro.ClienteFornecedorBO Cliente
        {
            get
            {
                if (this.cliente != null)
                {
                    return this.cliente;
                }
                // The customer query runs on each read while the cache is empty; once a record is
                // found it is kept until IdCliente changes.
                this.cliente = this.repositorio.ClientesFornecedores.Consulta(this.idCliente);
                if (this.cliente == null)
                {
                    throw new System.Exception("Cliente não encontrado");
                }
                Domain.Financeiro.ClienteFornecedorBO repositorio = this.cliente;
                repositorio.Repositorio = repositorio.Repositorio ?? this.repositorio;
                return this.cliente;
            }
        }

        public Domain.ContabilidadeGerencial.AnoAgricolaBO AnoAgricola
        {
            get
            {
                if (this.anoAgricola != null)
                {
                    return this.anoAgricola;
                }
                // Null id means "no AnoAgricola": returns null without querying and without
                // caching anything.
                int? nullable = this.idAnoAgricola;
                if (!nullable.HasValue)
                {
                    return null;
                }
                // Only a set id reaches the query, so .Value cannot fail here; a set id with no
                // record throws rather than returning null.
                this.anoAgricola = this.repositorio.AnosAgricolas.ConsultaAno(this.idAnoAgricola.Value);
                if (this.anoAgricola == null)
                {
                    throw new System.Exception("Ano agrícola não encontrada!");
                }
                Domain.ContabilidadeGerencial.AnoAgricolaBO repositorio = this.anoAgricola;
                repositorio.Repositorio = repositorio.Repositorio ?? this.repositorio;
                return this.anoAgricola;
            }
        }

        public InscricaoEstadualBO InscricaoEstadual
        {
            get
            {
                // Here the id is checked before the cache, so with a null id the getter returns
                // null even if an object is still cached.
                int? nullable = this.idInscricaoEstadual;
                if (!nullable.HasValue)
                {
                    return null;
                }
                if (this.inscricaoEstadual != null)
                {
                    return this.inscricaoEstadual;
                }
                this.inscricaoEstadual = this.repositorio.InscricoesEstaduais.Consulta(this.idInscricaoEstadual.Value);
                if (this.inscricaoEstadual == null)
                {
                    throw new System.Exception("Inscrição estadual não encontrada!");
                }
                InscricaoEstadualBO repositorio = this.inscricaoEstadual;
                repositorio.Repositorio = repositorio.Repositorio ?? this.repositorio;
                return this.inscricaoEstadual;
            }
        }

        public Domain.Financeiro.UnidadeDaFederacaoBO UnidadeDaFederacaoDoVeiculo
        {
            get
            {
                if (this.unidadeDaFederacaoDoVeiculo != null)
                {
                    return this.unidadeDaFederacaoDoVeiculo;
                }
                int? nullable = this.idUnidadeDaFederacaoDoVeiculo;
                if (!nullable.HasValue)
                {
                    return null;
                }
                // Both state getters use UnidadesDaFederacao.ConsultaUnidade, but each has its own
                // cache and issues its own query, even when vehicle and trailer ids are equal.
                this.unidadeDaFederacaoDoVeiculo = this.repositorio.UnidadesDaFederacao.ConsultaUnidade(this.idUnidadeDaFederacaoDoVeiculo.Value);
                if (this.unidadeDaFederacaoDoVeiculo == null)
                {
                    throw new System.Exception("Unidade da federação do veículo não encontrada!");
                }
                Domain.Financeiro.UnidadeDaFederacaoBO repositorio = this.unidadeDaFederacaoDoVeiculo;
                repositorio.Repositorio = repositorio.Repositorio ?? this.repositorio;
                return this.unidadeDaFederacaoDoVeiculo;
            }
        }

        public Domain.Financeiro.UnidadeDaFederacaoBO UnidadeDaFederacaoDoReboque
        {
            get
            {
                if (this.unidadeDaFederacaoDoReboque != null)
                {
                    return this.unidadeDaFederacaoDoReboque;
                }
                int? nullable = this.idUnidadeDaFederacaoDoReboque;
                if (!nullable.HasValue)
                {
                    return null;
                }
                // Same lookup as the vehicle's state, with its own error message so a failure
                // names which state was missing.
                this.unidadeDaFederacaoDoReboque = this.repositorio.UnidadesDaFederacao.ConsultaUnidade(this.idUnidadeDaFederacaoDoReboque.Value);
                if (this.unidadeDaFederacaoDoReboque == null)
                {
                    throw new System.Exception("Unidade da federação do reboque não encontrada!");
                }
                Domain.Financeiro.UnidadeDaFederacaoBO repositorio = this.unidadeDaFederacaoDoReboque;
                repositorio.Repositorio = repositorio.Repositorio ?? this.repositorio;
                return this.unidadeDaFederacaoDoReboque;
            }
        }

        public PedidoDeVendaBO Pedido
        {
            get
            {
                if (this.pedido != null)
                {
                    return this.pedido;
                }
                int? nullable = this.idPedido;
                if (!nullable.HasValue)
                {
                    return null;
                }
                this.pedido = this.repositorio.PedidosDeVenda.ConsultaPedido(this.idPedido.Value);
                if (this.pedido == null)
                {
                    // The id is formatted into the message; with idPedido 12 and no match it reads
                    // "Pedido de venda 12 não encontrado!".
                    throw new System.Exception(string.Format("Pedido de venda {0} não encontrado!", this.idPedido));
                }
                PedidoDeVendaBO repositorio = this.pedido;
                repositorio.Repositorio = repositorio.Repositorio ?? this.repositorio;
                return this.pedido;
            }
        }

        public ConfirmacaoDeEntregaBO ConfirmacaoDeEntrega
        {
            get
            {
                if (this.confirmacaoDeEntrega != null)
                {
                    return this.confirmacaoDeEntrega;
                }
                // When confirmation is waived the getter returns null without querying, unless a
                // confirmation was already cached by an earlier read.
                if (this.DispensaConfirmacao)
                {
                    return null;
                }
                // Looks up the confirmation by this invoice's own Id. A null result is neither
                // cached nor an error, so each read while none exists queries again.
                this.confirmacaoDeEntrega = this.repositorio.ConfirmacoesDeEntrega.ConsultaConfirmacaoDaNota(base.Id);
                if (this.confirmacaoDeEntrega != null)
                {
                    ConfirmacaoDeEntregaBO repositorio = this.confirmacaoDeEntrega;
                    repositorio.Repositorio = repositorio.Repositorio ?? this.repositorio;
                }
                return this.confirmacaoDeEntrega;
            }
        }

        public List<ConfirmacaoDeEntregaBO.ApropriacaoPorContrato> Apropriacoes
        {
            get
            {
                // Rebuilt on every read into a new list, so callers may modify it without
                // affecting the items; order follows Itens, and within an item its appropriations
                // keep their order.
                List<ConfirmacaoDeEntregaBO.ApropriacaoPorContrato> list = new List<ConfirmacaoDeEntregaBO.ApropriacaoPorContrato>();
                using (IEnumerator<NotaFiscalDeSaidaBO.Item> enumerator = this.Itens.GetEnumerator())
                {
                    while (enumerator.MoveNext())
                    {
                        NotaFiscalDeSaidaBO.Item current = enumerator.Current;
                        // Items with no confirmation item, or with an empty appropriation list,
                        // add nothing. Example: two items, the first with 2 appropriations and the
                        // second with none, give a list of 2.
                        if (current.ItemDeConfirmacaoDeEntrega != null && current.ItemDeConfirmacaoDeEntrega.ApropriacoesAContratos.Any<ConfirmacaoDeEntregaBO.ApropriacaoPorContrato>() && current.ItemDeConfirmacaoDeEntrega.ApropriacoesAContratos.Any<ConfirmacaoDeEntregaBO.ApropriacaoPorContrato>())
                        {
                            list.AddRange(current.ItemDeConfirmacaoDeEntrega.ApropriacoesAContratos);
                        }
                    }
                }
                return list;
            }
        }

        public Domain.Estoques.PesagemBO Pesagem
        {
            get
            {
                if (this.pesagem != null)
                {
                    return this.pesagem;
                }
                int? nullable = this.idPesagem;
                if (!nullable.HasValue)
                {
                    return null;
                }
                // Reads the key through the IdPesagem property, which returns the same field
                // checked just above.
                this.pesagem = this.repositorio.Pesagens.ConsultaPesagem(this.IdPesagem.Value);
                if (this.pesagem == null)
                {
                    throw new System.Exception("Pesagem não encontrada!");
                }
                Domain.Estoques.PesagemBO repositorio = this.pesagem;
                repositorio.Repositorio = repositorio.Repositorio ?? this.repositorio;
                return this.pesagem;
            }
        }

        public Domain.ContabilidadeGerencial.ContaContabilBO ContaCmvGeral
        {
            get
            {
                if (this.contaCmvGeral != null)
                {
                    return this.contaCmvGeral;
                }
                // Found by the parameter name "CONTA_CONTABIL_CMV" rather than by any field of
                // this invoice, so the same account is used for every invoice and is loaded at
                // most once per object.
                this.contaCmvGeral = this.repositorio.ContasContabeis.ConsultaContaParametrizada("CONTA_CONTABIL_CMV");
                if (this.contaCmvGeral == null)
                {
                    // A missing parameterised account is an error for any caller that needs it,
                    // not a null result.
                    throw new System.Exception("Conta contábil para débito do CMV não encontrada!");
                }
                Domain.ContabilidadeGerencial.ContaContabilBO repositorio = this.contaCmvGeral;
                repositorio.Repositorio = repositorio.Repositorio ?? this.repositorio;
                return this.contaCmvGeral;
            }
        }

        public Domain.Financeiro.ClienteFornecedorBO LocalDeEntrega
        {
            get
            {
                if (this.localDeEntrega != null)
                {
                    return this.localDeEntrega;
                }
                int? nullable = this.idLocalDeEntrega;
                if (!nullable.HasValue)
                {
                    return null;
                }
                // Uses the same client/supplier lookup as Cliente; a set id with no record throws
                // "Local de entrega não encontrado".
                this.localDeEntrega = this.repositorio.ClientesFornecedores.Consulta(this.idLocalDeEntrega.Value);
                if (this.localDeEntrega == null)
                {
                    throw new System.Exception("Local de entrega não encontrado");
                }
                Domain.Financeiro.ClienteFornecedorBO repositorio = this.localDeEntrega;
                repositorio.Repositorio = repositorio.Repositorio ?? this.repositorio;
                return this.localDeEntrega;
            }
        }

        public Domain.Financeiro.ClienteFornecedorBO Transportadora
        {
            get
            {
                if (this.transportadora != null)
                {
                    return this.transportadora;
                }
                int? nullable = this.idTransportadora;
                if (!nullable.HasValue)
                {
                    return null;
                }
                // Carrier lookup in ClientesFornecedores; null id returns null, a set id with no
                // record throws, and a found record is cached until IdTransportadora changes.
                this.transportadora = this.repositorio.ClientesFornecedores.Consulta(this.idTransportadora.Value);
                if (this.transportadora == null)
                {
                    throw new System.Exception("Transportadora não encontrada");
                }
                Domain.Financeiro.ClienteFornecedorBO repositorio = this.transportadora;
                repositorio.Repositorio = repositorio.Repositorio ?? this.repositorio;
                return this.transportadora;
            }
        }
    }
}
