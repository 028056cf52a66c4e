using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using Domain.Administracao;
using Domain.ContabilidadeGerencial;
using Domain.Estoques;

namespace Domain.Vendas
{
    /// <summary>
    /// The collections of the invoice and the child rows they hold, and the fields and basic
    /// values of the item, which the other pieces use. Each child follows the key of its parent
    /// (NotaChanged / ItemDeNotaChanged), so a new invoice and its children go in one submit.
    /// </summary>
    public partial class NotaFiscalDeSaidaBO : BasicBO
    {
        public List<Item> Itens { get; } = new List<Item>();

        public List<Duplicata> Duplicatas { get; } = new List<Duplicata>();

        public List<Volume> Volumes { get; } = new List<Volume>();

        public List<Evento> Eventos { get; } = new List<Evento>();

        public List<NotaReferenciada> NotasReferenciadas { get; } = new List<NotaReferenciada>();

        public List<RetencaoBO> Retencoes { get; } = new List<RetencaoBO>();

        /// <summary>
        /// The faturas (bills) the invoice is billed by, read with it.
        /// </summary>
        public List<int> IdsFaturas { get; set; } = new List<int>();

        public partial class DadosAgropecuariosNFeBO
        {
            /// <summary>
            /// "Defensivos" or "Guia de Trânsito".
            /// </summary>
            public string Tipo { get; set; }
        }

        /// <summary>
        /// Rebuilds the item's contract allocations from the DTO, keeping the instances whose Id the
        /// DTO repeats (so their row is updated, not replaced).
        /// </summary>
        private void atualizaApropriacoesAContratos(Item item, DataTransfer.DTO.NotaFiscalDeSaidaDTO.ItemDTO itemDTO)
        {
            var existentes = item.ApropriacoesAContratos.Where(a => a.Id > 0).ToDictionary(a => a.Id);
            item.RemoveApropriacoesAContratos(item.ApropriacoesAContratos.ToList());
            foreach (var apropriacaoDTO in itemDTO.ApropriacoesAContratos ?? new List<DataTransfer.DTO.NotaFiscalDeSaidaDTO.ApropriacaoAContratoDTO>())
            {
                var apropriacao = apropriacaoDTO.Id > 0 && existentes.ContainsKey(apropriacaoDTO.Id) ? existentes[apropriacaoDTO.Id] : new ApropriacaoAContrato();
                apropriacao.Id = apropriacaoDTO.Id;
                apropriacao.IdNota = item.IdNota;
                apropriacao.IdContrato = apropriacaoDTO.IdContrato;
                apropriacao.Quantidade = apropriacaoDTO.Quantidade;
                apropriacao.ValorTotal = apropriacaoDTO.ValorTotal;
                apropriacao.ValorLiquido = apropriacaoDTO.ValorLiquido;
                item.AdicionaApropriacaoAContrato(apropriacao);
            }
        }

        /// <summary>
        /// An installment of the invoice, kept as a receivable (ContaAReceber) whose Id is IdContaAReceber.
        /// </summary>
        public class Duplicata : BasicBO
        {
            private int idContaAReceber;
            private int idNota;
            private int? idPrevisao;
            private int? idUnidadeDeNegocio;
            private int numeroParcela;
            private DateTime dataVencimento;
            private decimal valorPrincipal;
            private decimal valorDasRetencoes;
            private decimal valorDosAcrescimosAReceber;
            private decimal valorDosDescontosAAplicar;

            public int IdContaAReceber { get => idContaAReceber; set { if (idContaAReceber == value) return; idContaAReceber = value; OnPropertyChanged(nameof(IdContaAReceber)); } }
            public int IdNota { get => idNota; set { if (idNota == value) return; idNota = value; OnPropertyChanged(nameof(IdNota)); } }
            public int? IdPrevisao { get => idPrevisao; set { if (Nullable.Equals(idPrevisao, value)) return; idPrevisao = value; OnPropertyChanged(nameof(IdPrevisao)); } }
            public int? IdUnidadeDeNegocio { get => idUnidadeDeNegocio; set { if (Nullable.Equals(idUnidadeDeNegocio, value)) return; idUnidadeDeNegocio = value; OnPropertyChanged(nameof(IdUnidadeDeNegocio)); } }
            public int NumeroParcela { get => numeroParcela; set { if (numeroParcela == value) return; numeroParcela = value; OnPropertyChanged(nameof(NumeroParcela)); } }
            public DateTime DataVencimento { get => dataVencimento; set { if (dataVencimento == value) return; dataVencimento = value; OnPropertyChanged(nameof(DataVencimento)); } }
            public decimal ValorPrincipal { get => valorPrincipal; set { if (valorPrincipal == value) return; valorPrincipal = value; OnPropertyChanged(nameof(ValorPrincipal)); } }
            public decimal ValorDasRetencoes { get => valorDasRetencoes; set { if (valorDasRetencoes == value) return; valorDasRetencoes = value; OnPropertyChanged(nameof(ValorDasRetencoes)); } }
            public decimal ValorDosAcrescimosAReceber { get => valorDosAcrescimosAReceber; set { if (valorDosAcrescimosAReceber == value) return; valorDosAcrescimosAReceber = value; OnPropertyChanged(nameof(ValorDosAcrescimosAReceber)); } }
            public decimal ValorDosDescontosAAplicar { get => valorDosDescontosAAplicar; set { if (valorDosDescontosAAplicar == value) return; valorDosDescontosAAplicar = value; OnPropertyChanged(nameof(ValorDosDescontosAAplicar)); } }

            /// <summary>
            /// Subscribed to the invoice's PropertyChanged: the key the invoice gets at submit is copied here,
            /// so this row is inserted under it.
            /// </summary>
            public void NotaChanged(object sender, PropertyChangedEventArgs e)
            {
                if (e.PropertyName == nameof(Id))
                    IdNota = ((BasicBO)sender).Id;
            }

            /// <summary>
            /// Subscribed to the receivable the installment is saved to: its generated Id becomes
            /// IdContaAReceber.
            /// </summary>
            public void ContaAReceberChanged(object sender, PropertyChangedEventArgs e)
            {
                if (e.PropertyName == nameof(Id))
                    IdContaAReceber = ((Domain.entity.BasicEntity)sender).Id;
            }

            /// <summary>
            /// A due date and a positive value are required; the messages are thrown together.
            /// </summary>
            public void Valida()
            {
                var erros = new System.Text.StringBuilder();
                if (DataVencimento == DateTime.MinValue) erros.AppendLine("Data de vencimento não informada!");
                if (ValorPrincipal <= 0) erros.AppendLine("Valor da parcela deve ser maior que zero!");
                if (erros.Length > 0) throw new Exception(erros.ToString());
            }
        }

        /// <summary>
        /// A group of transported volumes of the invoice.
        /// </summary>
        public class Volume : BasicBO
        {
            private int idNota;
            private string especie;
            private decimal? pesoBruto;
            private decimal? pesoLiquido;
            private int? quantidade;

            public int IdNota { get => idNota; set { if (idNota == value) return; idNota = value; OnPropertyChanged(nameof(IdNota)); } }
            public string Especie { get => especie; set { if (string.Equals(especie, value, StringComparison.Ordinal)) return; especie = value; OnPropertyChanged(nameof(Especie)); } }
            public decimal? PesoBruto { get => pesoBruto; set { if (Nullable.Equals(pesoBruto, value)) return; pesoBruto = value; OnPropertyChanged(nameof(PesoBruto)); } }
            public decimal? PesoLiquido { get => pesoLiquido; set { if (Nullable.Equals(pesoLiquido, value)) return; pesoLiquido = value; OnPropertyChanged(nameof(PesoLiquido)); } }
            public int? Quantidade { get => quantidade; set { if (Nullable.Equals(quantidade, value)) return; quantidade = value; OnPropertyChanged(nameof(Quantidade)); } }

            /// <summary>
            /// Subscribed to the invoice's PropertyChanged: the key the invoice gets at submit is copied here,
            /// so this row is inserted under it.
            /// </summary>
            public void NotaChanged(object sender, PropertyChangedEventArgs e)
            {
                if (e.PropertyName == nameof(Id))
                    IdNota = ((BasicBO)sender).Id;
            }
        }

        /// <summary>
        /// An NF-e event of the invoice registered with SEFAZ, with the XML returned.
        /// </summary>
        public class Evento : BasicBO
        {
            private int idNota;
            private string tipoDeEvento;
            private string nomeEvento;
            private DateTime dataEHora;
            private string codigoSituacao;
            private string numeroProtocolo;
            private string arquivoXml;

            public int IdNota { get => idNota; set { if (idNota == value) return; idNota = value; OnPropertyChanged(nameof(IdNota)); } }
            public string TipoDeEvento { get => tipoDeEvento; set { if (string.Equals(tipoDeEvento, value, StringComparison.Ordinal)) return; tipoDeEvento = value; OnPropertyChanged(nameof(TipoDeEvento)); } }
            public string NomeEvento { get => nomeEvento; set { if (string.Equals(nomeEvento, value, StringComparison.Ordinal)) return; nomeEvento = value; OnPropertyChanged(nameof(NomeEvento)); } }
            public DateTime DataEHora { get => dataEHora; set { if (dataEHora == value) return; dataEHora = value; OnPropertyChanged(nameof(DataEHora)); } }
            public string CodigoSituacao { get => codigoSituacao; set { if (string.Equals(codigoSituacao, value, StringComparison.Ordinal)) return; codigoSituacao = value; OnPropertyChanged(nameof(CodigoSituacao)); } }
            public string NumeroProtocolo { get => numeroProtocolo; set { if (string.Equals(numeroProtocolo, value, StringComparison.Ordinal)) return; numeroProtocolo = value; OnPropertyChanged(nameof(NumeroProtocolo)); } }
            public string ArquivoXml { get => arquivoXml; set { if (string.Equals(arquivoXml, value, StringComparison.Ordinal)) return; arquivoXml = value; OnPropertyChanged(nameof(ArquivoXml)); } }

            /// <summary>
            /// Subscribed to the invoice's PropertyChanged: the key the invoice gets at submit is copied here,
            /// so this row is inserted under it.
            /// </summary>
            public void NotaChanged(object sender, PropertyChangedEventArgs e)
            {
                if (e.PropertyName == nameof(Id))
                    IdNota = ((BasicBO)sender).Id;
            }
        }

        /// <summary>
        /// An NF-e referenced by the invoice, by access key.
        /// </summary>
        public class NotaReferenciada : BasicBO
        {
            private int idNota;
            private string chaveDeAcesso;

            public int IdNota { get => idNota; set { if (idNota == value) return; idNota = value; OnPropertyChanged(nameof(IdNota)); } }
            public string ChaveDeAcesso { get => chaveDeAcesso; set { if (string.Equals(chaveDeAcesso, value, StringComparison.Ordinal)) return; chaveDeAcesso = value; OnPropertyChanged(nameof(ChaveDeAcesso)); } }

            /// <summary>
            /// Subscribed to the invoice's PropertyChanged: the key the invoice gets at submit is copied here,
            /// so this row is inserted under it.
            /// </summary>
            public void NotaChanged(object sender, PropertyChangedEventArgs e)
            {
                if (e.PropertyName == nameof(Id))
                    IdNota = ((BasicBO)sender).Id;
            }
        }

        /// <summary>
        /// A withholding on the invoice: its rate, the amount and the account it is debited to.
        /// </summary>
        public class RetencaoBO : BasicBO
        {
            private int idNota;
            private int idContaDebito;
            private string nomeDaRetencao;
            private decimal percentagem;
            private decimal valor;

            public int IdNota { get => idNota; set { if (idNota == value) return; idNota = value; OnPropertyChanged(nameof(IdNota)); } }
            public int IdContaDebito { get => idContaDebito; set { if (idContaDebito == value) return; idContaDebito = value; OnPropertyChanged(nameof(IdContaDebito)); } }
            public string NomeDaRetencao { get => nomeDaRetencao; set { if (string.Equals(nomeDaRetencao, value, StringComparison.Ordinal)) return; nomeDaRetencao = value; OnPropertyChanged(nameof(NomeDaRetencao)); } }
            public decimal Percentagem { get => percentagem; set { if (percentagem == value) return; percentagem = value; OnPropertyChanged(nameof(Percentagem)); } }
            public decimal Valor { get => valor; set { if (valor == value) return; valor = value; OnPropertyChanged(nameof(Valor)); } }

            /// <summary>
            /// Subscribed to the invoice's PropertyChanged: the key the invoice gets at submit is copied here,
            /// so this row is inserted under it.
            /// </summary>
            public void NotaChanged(object sender, PropertyChangedEventArgs e)
            {
                if (e.PropertyName == nameof(Id))
                    IdNota = ((BasicBO)sender).Id;
            }
        }

        /// <summary>
        /// A field (lavoura) the product of an item came from, with its share of the item.
        /// </summary>
        public class LavouraDeOrigem : BasicBO
        {
            private PlanejamentoAgricola.LavouraBO lavoura;

            /// <summary>
            /// Loaded once through the repository; an id it does not find throws.
            /// </summary>
            public PlanejamentoAgricola.LavouraBO Lavoura
            {
                get
                {
                    if (lavoura != null && lavoura.Id == IdLavoura) return lavoura;
                    lavoura = repositorio.Lavouras.Consulta(IdLavoura);
                    if (lavoura == null) throw new Exception(string.Format("Lavoura {0} não encontrada!", IdLavoura));
                    lavoura.Repositorio = lavoura.Repositorio ?? repositorio;
                    return lavoura;
                }
            }

            private int idItemDeNota;
            private int idNota;
            private int idLavoura;
            private decimal percentagem;
            private decimal quantidade;

            public int IdItemDeNota { get => idItemDeNota; set { if (idItemDeNota == value) return; idItemDeNota = value; OnPropertyChanged(nameof(IdItemDeNota)); } }
            public int IdNota { get => idNota; set { if (idNota == value) return; idNota = value; OnPropertyChanged(nameof(IdNota)); } }
            public int IdLavoura { get => idLavoura; set { if (idLavoura == value) return; idLavoura = value; OnPropertyChanged(nameof(IdLavoura)); } }
            public decimal Percentagem { get => percentagem; set { if (percentagem == value) return; percentagem = value; OnPropertyChanged(nameof(Percentagem)); } }
            public decimal Quantidade { get => quantidade; set { if (quantidade == value) return; quantidade = value; OnPropertyChanged(nameof(Quantidade)); } }

            /// <summary>
            /// Subscribed to the item's PropertyChanged: the key the item gets at submit is copied here,
            /// so this row is inserted under it.
            /// </summary>
            public void ItemDeNotaChanged(object sender, PropertyChangedEventArgs e)
            {
                if (e.PropertyName == nameof(Id))
                    IdItemDeNota = ((BasicBO)sender).Id;
            }
        }

        /// <summary>
        /// The part of an item delivered under a grain sale contract.
        /// </summary>
        public class ApropriacaoAContrato : BasicBO
        {
            private ContratoDeVendaDeGraosBO contrato;

            /// <summary>
            /// Loaded once through the repository; an id it does not find throws.
            /// </summary>
            public ContratoDeVendaDeGraosBO Contrato
            {
                get
                {
                    if (contrato != null && contrato.Id == IdContrato) return contrato;
                    contrato = repositorio.ContratosDeVendaDeGraos.Consulta(IdContrato);
                    if (contrato == null) throw new Exception(string.Format("Contrato de venda {0} não encontrado!", IdContrato));
                    contrato.Repositorio = contrato.Repositorio ?? repositorio;
                    return contrato;
                }
            }

            private int idItemDeNota;
            private int idNota;
            private int idContrato;
            private decimal quantidade;
            private decimal valorTotal;
            private decimal valorLiquido;

            public int IdItemDeNota { get => idItemDeNota; set { if (idItemDeNota == value) return; idItemDeNota = value; OnPropertyChanged(nameof(IdItemDeNota)); } }
            public int IdNota { get => idNota; set { if (idNota == value) return; idNota = value; OnPropertyChanged(nameof(IdNota)); } }
            public int IdContrato { get => idContrato; set { if (idContrato == value) return; idContrato = value; OnPropertyChanged(nameof(IdContrato)); } }
            public decimal Quantidade { get => quantidade; set { if (quantidade == value) return; quantidade = value; OnPropertyChanged(nameof(Quantidade)); } }
            public decimal ValorTotal { get => valorTotal; set { if (valorTotal == value) return; valorTotal = value; OnPropertyChanged(nameof(ValorTotal)); } }
            public decimal ValorLiquido { get => valorLiquido; set { if (valorLiquido == value) return; valorLiquido = value; OnPropertyChanged(nameof(ValorLiquido)); } }

            /// <summary>
            /// Subscribed to the item's PropertyChanged: the key the item gets at submit is copied here,
            /// so this row is inserted under it.
            /// </summary>
            public void ItemDeNotaChanged(object sender, PropertyChangedEventArgs e)
            {
                if (e.PropertyName == nameof(Id))
                    IdItemDeNota = ((BasicBO)sender).Id;
            }
        }

        public partial class Item : BasicBO
        {
            private decimal valorIcmsDesonerado;
            private decimal valorIpi;
            private decimal valorPis;
            private decimal valorPisSt;
            private decimal valorCofins;
            private decimal valorCofinsSt;
            private decimal valorFrete;
            private decimal valorSeguro;
            private decimal valorOutrasDespesas;
            private decimal valorAcrescimosEDescontos;
            private decimal valorLiquido;
            private int? idContratoDeServicos;
            private string cstIcms;
            private string cstPis;
            private string cstCofins;
            private string csosn;
            private string modalidadeBcIcms;
            private string modalidadeBcIcmsSt;
            private decimal valorBcIcms;
            private decimal valorBcIcmsSt;
            private decimal valorBcIcmsUfDestino;
            private decimal valorBcIcmsDesonerado;
            private decimal valorBcPis;
            private decimal valorBcPisSt;
            private decimal valorBcCofins;
            private decimal valorBcCofinsSt;
            private decimal aliquotaIcms;
            private decimal aliquotaIcmsSt;
            private decimal aliquotaIcmsUfDestino;
            private decimal aliquotaIcmsInterestadual;
            private decimal aliquotaIcmsDesonerado;
            private decimal aliquotaPis;
            private decimal aliquotaPisSt;
            private decimal aliquotaCofins;
            private decimal aliquotaCofinsSt;
            private string motivoDesoneracaoIcms;
            private decimal percDiferimentoIcms;
            private string codigoBeneficioFiscalUF;
            private int? idImovelRural;
            private bool isIsentoDeRetencoes;
            private decimal percReducaoBcIcms;
            private string cEnqIpi;
            private string cstIpi;
            private decimal aliquotaIpi;
            private IbsCbsBO ibsCbs;
            private CodificacaoContabilBO codificacaoDoDebito;
            private CodificacaoContabilBO codificacaoDoCredito;
            private int? idCstIS;
            private int? idClassTribIS;
            private decimal? valorBcIs;
            private decimal? aliquotaIs;
            private decimal? aliquotaIsEspecifica;
            private string uTribIs;
            private decimal? quantidadeTributavelIs;
            private decimal? valorIs;
            private NotaFiscalDeSaidaBO nota;
            private int idNota;
            private int? idItem;
            private int? idUnidadeDeMedida;
            private int? idLocalDeArmazenagem;
            private int? idLote;
            private int? idRomaneio;
            private int? cfopSaida;
            private string especificacoes;
            private string informacoesAdicionais;
            private decimal quantidade;
            private decimal valorUnitario;
            private decimal valorTotal;
            private decimal valorDesconto;
            private decimal valorIcms;
            private decimal valorIcmsSt;
            private decimal valorIcmsUfDestino;
            public int IdNota { set { if (idNota == value) return; idNota = value; OnPropertyChanged(nameof(IdNota)); } get => idNota; }
            public int? IdItem { set { if (Nullable.Equals(idItem, value)) return; idItem = value; itemDeEstoque = null; OnPropertyChanged(nameof(IdItem)); } get => idItem; }
            public int? IdUnidadeDeMedida { set { if (Nullable.Equals(idUnidadeDeMedida, value)) return; idUnidadeDeMedida = value; unidadeDeMedida = null; OnPropertyChanged(nameof(IdUnidadeDeMedida)); } get => idUnidadeDeMedida; }
            public int? IdLocalDeArmazenagem { set { if (Nullable.Equals(idLocalDeArmazenagem, value)) return; idLocalDeArmazenagem = value; localDeArmazenagem = null; OnPropertyChanged(nameof(IdLocalDeArmazenagem)); } get => idLocalDeArmazenagem; }
            public int? IdLote { set { if (Nullable.Equals(idLote, value)) return; idLote = value; lote = null; OnPropertyChanged(nameof(IdLote)); } get => idLote; }
            public int? IdRomaneio { set { if (Nullable.Equals(idRomaneio, value)) return; idRomaneio = value; OnPropertyChanged(nameof(IdRomaneio)); } get => idRomaneio; }
            public int? CfopSaida { set { if (Nullable.Equals(cfopSaida, value)) return; cfopSaida = value; OnPropertyChanged(nameof(CfopSaida)); } get => cfopSaida; }
            public string Especificacoes { set { if (string.Equals(especificacoes, value, StringComparison.Ordinal)) return; especificacoes = value; OnPropertyChanged(nameof(Especificacoes)); } get => especificacoes; }
            public string InformacoesAdicionais { set { if (string.Equals(informacoesAdicionais, value, StringComparison.Ordinal)) return; informacoesAdicionais = value; OnPropertyChanged(nameof(InformacoesAdicionais)); } get => informacoesAdicionais; }
            public decimal Quantidade { set { if (decimal.Equals(quantidade, value)) return; quantidade = value; OnPropertyChanged(nameof(Quantidade)); } get => quantidade; }
            public decimal ValorUnitario { set { if (decimal.Equals(valorUnitario, value)) return; valorUnitario = value; OnPropertyChanged(nameof(ValorUnitario)); } get => valorUnitario; }
            public decimal ValorTotal { set { if (decimal.Equals(valorTotal, value)) return; valorTotal = value; OnPropertyChanged(nameof(ValorTotal)); } get => valorTotal; }
            public decimal ValorDesconto { set { if (decimal.Equals(valorDesconto, value)) return; valorDesconto = value; OnPropertyChanged(nameof(ValorDesconto)); } get => valorDesconto; }
            public decimal ValorIcms { set { if (decimal.Equals(valorIcms, value)) return; valorIcms = value; OnPropertyChanged(NomesDePropriedades.ValorDosTributos); OnPropertyChanged(nameof(ValorIcms)); } get => valorIcms; }
            public decimal ValorIcmsSt { set { if (decimal.Equals(valorIcmsSt, value)) return; valorIcmsSt = value; OnPropertyChanged(NomesDePropriedades.ValorDosTributos); OnPropertyChanged(nameof(ValorIcmsSt)); } get => valorIcmsSt; }
            public decimal ValorIcmsUfDestino { set { if (decimal.Equals(valorIcmsUfDestino, value)) return; valorIcmsUfDestino = value; OnPropertyChanged(nameof(ValorIcmsUfDestino)); } get => valorIcmsUfDestino; }

            private ItemDeEstoqueBO itemDeEstoque;
            private UnidadeDeMedidaBO unidadeDeMedida;
            private LocalDeArmazenagemBO localDeArmazenagem;
            private LoteDeEstoqueBO lote;
            private ConfirmacaoDeEntregaBO.Item itemDeConfirmacaoDeEntrega;

            /// <summary>
            /// The load this note delivers on the allocation's contract may not be smaller than
            /// the minimum delivery (QTDE_MINIMA_ENTREGA_CONTRATOS, in Kg; 0 sets no minimum).
            /// The load is the sum of the note's allocations to the contract when weight and
            /// grading are taken at the origin, and what was confirmed of the note's load on the
            /// contract when they are taken at the destination (nothing to check before the
            /// delivery is confirmed). Without a Kg factor for the item's unit the quantities are
            /// compared as they are.
            /// </summary>
            private void validaQuantidadeMinimaDoContrato(NotaFiscalDeSaidaBO nota, ApropriacaoAContrato apropriacao, UsuarioBO usuario, int quantidadeMinima, StringBuilder erros)
            {
                if (quantidadeMinima <= 0) return;

                var contrato = apropriacao.Contrato;
                decimal quantidadeDaCarga;
                if (contrato.IsPesoEClassificacaoNaOrigem)
                {
                    quantidadeDaCarga = nota.Itens.Sum(i => i.ApropriacoesAContratos.Where(a => a.IdContrato == apropriacao.IdContrato).Sum(a => a.Quantidade) * (i.UnidadeDeMedida?.FatorDeConversaoParaKg ?? 1));
                }
                else
                {
                    var cargasDaNota = CargasDoContrato(contrato).Where(c => c.TipoDeDocumento == "NF DE SAÍDA" && c.IdDocumento == nota.Id).ToList();
                    if (!cargasDaNota.Any()) return;
                    quantidadeDaCarga = cargasDaNota.Sum(c => c.Quantidade) * (this.UnidadeDeMedida?.FatorDeConversaoParaKg ?? 1);
                }

                if (quantidadeDaCarga < quantidadeMinima)
                {
                    erros.AppendLine($"Contrato {contrato.Numero}: a carga ({quantidadeDaCarga:N0} Kg) é menor que a entrega mínima de {quantidadeMinima:N0} Kg!");
                }
            }
        }

        /// <summary>
        /// The account debited with the receivable of a sale: the clients' account of the system
        /// parameter CONTA_CONTABIL_CLIENTES.
        /// </summary>
        private int consultaIdDaContaDeClientes()
        {
            var contaClientes = repositorio.ContasContabeis.ConsultaContaParametrizada("CONTA_CONTABIL_CLIENTES");
            if (contaClientes == null)
                throw new Exception("Conta contábil de clientes não encontrada! Verifique o parâmetro de sistema CONTA_CONTABIL_CLIENTES.");
            return contaClientes.Id;
        }

        /// <summary>
        /// The debit of a tax as an expense of the sale, in the item's business unit, on the
        /// expense account of the company's tax of that name.
        /// </summary>
        private LancamentoContabilBO.Partida geraDebitoDeImposto(List<ImpostoBO> impostos, string nomeDoImposto, decimal valor, int idUnidadeDeNegocio)
        {
            var imposto = consultaImposto(impostos, nomeDoImposto);
            return new LancamentoContabilBO.Partida
            {
                Historico = nomeDoImposto,
                IdContaContabil = imposto.IdContaDebito,
                IdUnidadeDeNegocios = idUnidadeDeNegocio,
                ValorDebito = valor
            };
        }

        /// <summary>
        /// The credit of a tax to its provision account until it is paid; it balances the debit
        /// of geraDebitoDeImposto.
        /// </summary>
        private LancamentoContabilBO.Partida geraProvisaoDeImposto(List<ImpostoBO> impostos, string nomeDoImposto, decimal valor)
        {
            var imposto = consultaImposto(impostos, nomeDoImposto);
            return new LancamentoContabilBO.Partida
            {
                Historico = "PROVISÃO " + nomeDoImposto,
                IdContaContabil = imposto.IdContaProvisao,
                ValorCredito = valor
            };
        }

        private ImpostoBO consultaImposto(List<ImpostoBO> impostos, string nomeDoImposto)
        {
            var imposto = impostos.FirstOrDefault(i => string.Equals(i.Nome?.Trim(), nomeDoImposto, StringComparison.OrdinalIgnoreCase));
            if (imposto == null)
                throw new Exception($"Imposto {nomeDoImposto} não cadastrado para a empresa {IdEmpresa}!");
            return imposto;
        }
    }
}
