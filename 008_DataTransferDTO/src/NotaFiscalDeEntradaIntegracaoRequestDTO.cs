/*
 * Describes what an integrated system posts to create or update a supplier's invoice. It holds the
 * header, the discount and bonus credits, each item's product data, purchase-order link, per-tax
 * TributoDTO, fiscal credits, entry classification, asset maintenance and debit entries, and the
 * withholdings and referenced notes. Unlike NotaFiscalDeCompraDTO, item taxes are grouped one
 * object per tax, and accounting comes as PartidaDTO entries instead of classifications. Nullable
 * members let the caller leave a value unsent, which differs from sending 0 or false.
 */
using System;
using System.Collections.Generic;

namespace DataTransfer.DTO
{
    /// <summary>
    /// A supplier's invoice sent by an integrated system (IntegracaoAPIService). IdNota 0 asks
    /// for a new note; the accounting of each item comes as debit entries.
    /// </summary>
    public class NotaFiscalDeEntradaIntegracaoRequestDTO
    {
        public int IdNota { get; set; }
        /// <summary>
        /// IdEmpresa is a plain id here, whereas the purchase DTO carries a nested EmpresaDTO.
        /// </summary>
        public int IdEmpresa { get; set; }
        public int IdFornecedor { get; set; }
        public int? IdInscricaoEstadual { get; set; }
        public int IdAnoAgricola { get; set; }
        public int? IdPesagem { get; set; }
        public int IdTipoDeEntrada { get; set; }
        public int? IdUnidadeDeNegocio { get; set; }
        public string ChaveDeAcesso { get; set; }
        public string CodigoDocumentoFiscalIcms { get; set; }
        /// <summary>
        /// Emission and entry dates are required DateTime values, so an omitted one becomes
        /// DateTime.MinValue; the due date may be null.
        /// </summary>
        public DateTime DataDeEmissao { get; set; }
        public DateTime DataDeEntrada { get; set; }
        public DateTime? DataDeVencimento { get; set; }
        public int? ModalidadeFrete { get; set; }
        public string NaturezaDaOperacao { get; set; }
        public int NumeroNotaFiscal { get; set; }
        public string SerieNotaFiscal { get; set; }
        public string Observacao { get; set; }
        public string InformacoesComplementares { get; set; }
        public string SiglaDoEstadoDeOrigem { get; set; }
        public string SiglaDoEstadoDeDestino { get; set; }
        public byte[] Timestamp { get; set; }
        public int TipoDeOperacao { get; set; }
        public decimal ValorDoDesconto { get; set; }
        public decimal ValorLiquido { get; set; }
        public decimal ValorTotalDosProdutos { get; set; }

        /// <summary>
        /// The account credited with the discount, when there is one.
        /// </summary>
        public PartidaDTO CreditoDoDesconto { get; set; }

        /// <summary>
        /// The account credited with a bonus (Bonificacao) entry.
        /// </summary>
        public PartidaDTO CreditoDaBonificacao { get; set; }

        /// <summary>
        /// The lists have no initializer, so an omitted list arrives as null rather than empty.
        /// </summary>
        public List<ItemDTO> Itens { get; set; }
        public List<RetencaoDTO> Retencoes { get; set; }
        public List<NotaReferenciadaDTO> NotasReferenciadas { get; set; }

        /// <summary>
        /// One accounting entry: an amount on a required account, with optional cost centre,
        /// business unit, rural property and client or supplier dimensions.
        /// </summary>
        public class PartidaDTO
        {
            public decimal Valor { get; set; }
            public int IdContaContabil { get; set; }
            public int? IdCentroDeCustos { get; set; }
            public int? IdUnidadeDeNegocio { get; set; }
            public int? IdImovelRural { get; set; }
            public int? IdClienteFornecedor { get; set; }
        }

        public class ItemDTO
        {
            public int IdItem { get; set; }
            public int? IdLocalDeArmazenagem { get; set; }
            public string Destino { get; set; }
            public ProdutoOuServicoDTO ProdutoOuServico { get; set; }
            public OrdemDeCompraDTO OrdemDeCompra { get; set; }
            public TributoDTO Icms { get; set; }
            public TributoDTO IcmsSt { get; set; }
            public TributoDTO Ipi { get; set; }
            public TributoDTO Pis { get; set; }
            public TributoDTO PisSt { get; set; }
            public TributoDTO Cofins { get; set; }
            public TributoDTO CofinsSt { get; set; }
            public CreditosFiscaisDTO CreditosFiscais { get; set; }
            public ClassificacaoFiscalDeEntradaDTO ClassificacaoFiscalDeEntrada { get; set; }
            public ManutencaoDeImobilizadoDTO ManutencaoDeImobilizado { get; set; }
            /// <summary>
            /// An item may carry several debits, so its value can be split across accounts or cost
            /// centres, for example 600 and 400 for an item of 1000. Nothing in the DTO checks that
            /// the debits add up to the item value.
            /// </summary>
            public List<PartidaDTO> Debitos { get; set; }
        }

        public class ProdutoOuServicoDTO
        {
            /// <summary>
            /// Every product id is nullable, so a line can omit stock item, lot, unit and quality
            /// report.
            /// </summary>
            public int? IdItemDeEstoque { get; set; }
            public int? IdLote { get; set; }
            public int? IdUnidade { get; set; }
            public int? IdLaudoDeQualidade { get; set; }
            public string CodigoDoProdutoDoFornecedor { get; set; }
            public string Discriminacao { get; set; }
            public MesDeReferenciaDTO MesDeReferencia { get; set; }
            /// <summary>
            /// Quantities and amounts are plain decimals: unsent ones arrive as 0, and the net and
            /// final figures are sent by the caller, not derived from the gross ones.
            /// </summary>
            public decimal Quantidade { get; set; }
            public decimal QuantidadeDescontos { get; set; }
            public decimal QuantidadeLiquida { get; set; }
            public decimal Valor { get; set; }
            public decimal ValorAcrescimosEDescontos { get; set; }
            public decimal ValorDesconto { get; set; }
            public decimal ValorFinalLiquido { get; set; }
            public decimal ValorFrete { get; set; }
            public decimal ValorLiquido { get; set; }
            public decimal ValorOutrasDespesas { get; set; }
            public decimal ValorRateioFrete { get; set; }
            public decimal ValorSeguro { get; set; }
            public decimal ValorUnitario { get; set; }
            public string CodigoExcecaoIpiDoProduto { get; set; }
            public string CodigoNcmDoProduto { get; set; }
            public string GTINDoProduto { get; set; }
            public string Cest { get; set; }
            public string OrigemMercadoria { get; set; }
        }

        public class MesDeReferenciaDTO
        {
            public int Mes { get; set; }
            public int Ano { get; set; }
        }

        public class OrdemDeCompraDTO
        {
            /// <summary>
            /// Every order field is nullable; an item with no order can send OrdemDeCompra as null
            /// or leave all of these null.
            /// </summary>
            public int? IdItemDaOrdem { get; set; }
            public int? IdMoeda { get; set; }
            public int? IdUnidadeDeMedida { get; set; }
            public string NumeroDoPedido { get; set; }
            public decimal? ValorUnitarioMedio { get; set; }
        }

        /// <summary>
        /// One tax of an item; values not sent count as zero.
        /// </summary>
        public class TributoDTO
        {
            public string Cst { get; set; }
            public decimal? Aliquota { get; set; }
            public decimal? ValorBaseDeCalculo { get; set; }
            public decimal? ValorDoTributo { get; set; }
        }

        public class CreditosFiscaisDTO
        {
            /// <summary>
            /// These are three-state flags: null means not sent, which differs from an explicit
            /// false.
            /// </summary>
            public bool? GeraCreditoIcms { get; set; }
            public bool? GeraCreditoIcmsSt { get; set; }
            public bool? GeraCreditoIpi { get; set; }
        }

        public class ClassificacaoFiscalDeEntradaDTO
        {
            /// <summary>
            /// Cfop and CstIcms are strings, so codes keep their leading zeros.
            /// </summary>
            public string Cfop { get; set; }
            public string CstIcms { get; set; }
        }

        public class ManutencaoDeImobilizadoDTO
        {
            /// <summary>
            /// The asset id, specialty and hour-meter reading are all optional.
            /// </summary>
            public int? IdItemDeImobilizado { get; set; }
            public string Especialidade { get; set; }
            public decimal? LeituraHorimetro { get; set; }
        }

        public class RetencaoDTO
        {
            /// <summary>
            /// Each withholding line sends its own base and amount. For example, 1.5% on a base of
            /// 2000 is sent as 30, not computed here from Percentagem.
            /// </summary>
            public string NomeDoImposto { get; set; }
            public decimal Percentagem { get; set; }
            public decimal ValorDaBaseDeCalculo { get; set; }
            public decimal ValorDaRetencao { get; set; }
        }

        public class NotaReferenciadaDTO
        {
            /// <summary>
            /// Both ids are nullable; nothing here forbids filling both or neither.
            /// </summary>
            public int? IdNotaDeFornecedorReferenciada { get; set; }
            public int? IdNotaDeSaidaReferenciada { get; set; }
        }
    }
}
