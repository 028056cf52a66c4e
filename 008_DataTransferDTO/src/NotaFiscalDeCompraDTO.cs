/*
 * Carries a supplier's invoice between the purchase screens and the server as nested property
 * bags. These cover the header, the items with tax bases, rates and values, a withholding summary
 * with its lines, referenced notes, integrations, covered fiscal receipts and the approval state
 * of a purchase without order. It holds no logic, so totals such as ValorLiquido or
 * Retencoes.ValorTotal are only as consistent as the code that fills them. Object and list
 * properties start null until assigned. Nested names such as ItemDTO and RetencaoDTO are types of
 * this class, distinct from the same-named types in the other DTOs.
 */
using System;
using System.Collections.Generic;

namespace DataTransfer.DTO
{
    /// <summary>
    /// A supplier's invoice (NF-e de entrada) as the purchase screens read and send it: header,
    /// items, withheld taxes, referenced notes and the accounting classifications.
    /// </summary>
    public class NotaFiscalDeCompraDTO
    {
        /// <summary>
        /// Items, withholding lines, referenced notes and integrations point back to this value
        /// through IdNota; covered receipts use IdNotaMae instead.
        /// </summary>
        public int Id { get; set; }
        public string ChaveDeAcesso { get; set; }
        public string CodigoDocumentoFiscalIcms { get; set; }
        /// <summary>
        /// Emission and entry dates are non-nullable DateTime, so an unset date arrives as
        /// DateTime.MinValue; only DataDeVencimento can be null.
        /// </summary>
        public DateTime DataDeEmissao { get; set; }
        public DateTime DataDeEntrada { get; set; }
        public DateTime? DataDeVencimento { get; set; }
        public int IdAnoAgricola { get; set; }
        /// <summary>
        /// The three file ids are independent and nullable: a note may have a PDF, an RSE file and
        /// an XML file, any one of them, or none.
        /// </summary>
        public int? IdArquivoPdf { get; set; }
        public int? IdArquivoRSE { get; set; }
        public int? IdArquivoXml { get; set; }
        public int IdFornecedor { get; set; }
        public int? IdInscricaoEstadual { get; set; }
        public int? IdNotaDeDebito { get; set; }
        public int? IdPesagem { get; set; }
        public int? IdRemetente { get; set; }
        public int IdTipoDeEntrada { get; set; }
        public int? IdUnidadeDeNegocio { get; set; }
        public int? ModalidadeFrete { get; set; }
        public string NaturezaDaOperacao { get; set; }
        /// <summary>
        /// NumeroNotaFiscal is an int, so a number sent with leading zeros cannot keep them.
        /// SerieNotaFiscal is a string and keeps its text as given.
        /// </summary>
        public int NumeroNotaFiscal { get; set; }
        public string Observacao { get; set; }
        public string InformacoesComplementares { get; set; }
        public string SerieNotaFiscal { get; set; }
        public string SiglaDoEstadoDeOrigem { get; set; }
        public string SiglaDoEstadoDeDestino { get; set; }
        public int? SituacaoDeCompraSemOrdem { get; set; }
        public string Tag1 { get; set; }
        public byte[] TimeStamp { get; set; }
        public int TipoDeOperacao { get; set; }
        /// <summary>
        /// Money totals are non-nullable decimals, so a total nobody filled arrives as 0, the same
        /// as a real zero.
        /// </summary>
        public decimal ValorDoDesconto { get; set; }
        public decimal ValorImpostosARecuperar { get; set; }
        public decimal ValorLiquido { get; set; }
        public decimal ValorTotalDasRetencoesPersistidas { get; set; }
        public decimal ValorTotalDosProdutos { get; set; }
        public EmpresaDTO Empresa { get; set; }
        /// <summary>
        /// The discount and the credit each have their own accounting classification object; either
        /// is null when not assigned.
        /// </summary>
        public ClassificacaoContabilDTO ClassificacaoContabilDoDesconto { get; set; }
        public ClassificacaoContabilDTO ClassificacaoContabilDoCredito { get; set; }
        public List<ItemDTO> Itens { get; set; }
        public RetencoesDeImpostosDTO Retencoes { get; set; }
        public List<NotaReferenciadaDTO> NotasReferenciadas { get; set; }
        public ConhecimentoDeTransporteDTO ConhecimentoDeTransporte { get; set; }
        public LancamentoContabilDTO LancamentoContabil { get; set; }
        /// <summary>
        /// These display strings sit beside the ids above and are not tied to them. Changing
        /// IdFornecedor leaves NomeDoFornecedor, CnpjCpfDoFornecedor and the rest as they were; the
        /// same holds for the sender, debit note, weighing, state registration, business unit and
        /// crop year.
        /// </summary>
        public string CnpjCpfDoFornecedor { get; set; }
        public string NomeDoFornecedor { get; set; }
        public string NomeFantasiaDoFornecedor { get; set; }
        public string InscricaoEstadualDoFornecedor { get; set; }
        public string NomeRemetente { get; set; }
        public string CnpjRemetente { get; set; }
        public string CpfRemetente { get; set; }
        public string InscricaoEstadualRemetente { get; set; }
        /// <summary>
        /// Contabilizada is a string rather than a bool, so its possible values are whatever the
        /// filler writes.
        /// </summary>
        public string Contabilizada { get; set; }
        public string DescricaoDaNotaDeDebito { get; set; }
        public string DescricaoDaPesagem { get; set; }
        public string NumeroDaInscricaoEstadual { get; set; }
        public string NomeDaUnidadeDeNegocio { get; set; }
        public string NomeDoAnoAgricola { get; set; }
        public decimal ValorIntegrado { get; set; }
        public decimal ValorLiquidoDosItens { get; set; }
        public List<IntegracaoDTO> Integracoes { get; set; }
        public List<CupomFiscalAcobertadoDTO> CuponsFiscaisAcobertados { get; set; }
        /// <summary>
        /// This is null when the note carries no approval record. The three Is flags inside are
        /// separate bools, so nothing here keeps exactly one of them true.
        /// </summary>
        public AprovacaoDeCompraSemOrdemDTO AprovacaoDeCompraSemOrdem { get; set; }

        public class EmpresaDTO
        {
            public int Id { get; set; }
            public string CnpjCpf { get; set; }
            public string NomeFantasia { get; set; }
            public string RazaoSocial { get; set; }
        }

        public class ItemDTO
        {
            public int Id { get; set; }
            /// <summary>
            /// IdNota is meant to equal the owning note's Id.
            /// </summary>
            public int IdNota { get; set; }
            /// <summary>
            /// IdItem is nullable, so an item line can exist with no stock item id at all.
            /// </summary>
            public int? IdItem { get; set; }
            public int? IdUnidade { get; set; }
            public int? IdCliente { get; set; }
            public int? IdLocalDeArmazenagem { get; set; }
            public int? IdLocalDeArmazenagemDeOrigem { get; set; }
            /// <summary>
            /// The purchase-order fields are nullable and independent of each other. An item with
            /// no order leaves them null, while the non-nullable ValorUnitarioMedioDaOrdemDeCompra
            /// then reads 0.
            /// </summary>
            public int? IdOrdemDeCompra { get; set; }
            public int? IdItemDeOrdemDeCompra { get; set; }
            public int? IdMoedaDaOrdemDeCompra { get; set; }
            public int? IdUnidadeDeMedidaDaOrdemDeCompra { get; set; }
            /// <summary>
            /// CfopEntrada and CfopSaida are separate strings; DescricaoCfopEntrada below describes
            /// only the entry one.
            /// </summary>
            public string CfopEntrada { get; set; }
            public string CfopSaida { get; set; }
            public string CodigoDoProduto { get; set; }
            public DateTime? DataDaNotaFiscal { get; set; }
            public string Destino { get; set; }
            public string Especificacoes { get; set; }
            /// <summary>
            /// The three credit flags are plain bools, so an item read without them means false,
            /// not unknown.
            /// </summary>
            public bool GeraCreditoIcms { get; set; }
            public bool GeraCreditoIcmsSt { get; set; }
            public bool GeraCreditoIpi { get; set; }
            public string NomeDoLocalDeArmazenagem { get; set; }
            public string NumeroDoPedido { get; set; }
            public string NumeroESerieDaNotaFiscal { get; set; }
            /// <summary>
            /// The gross, discount and net quantities are stored side by side, and nothing here
            /// recomputes one from the others. For example, 100 and 3 do not become 97 unless the
            /// filler sets QuantidadeLiquida to 97.
            /// </summary>
            public decimal Quantidade { get; set; }
            public decimal QuantidadeDescontos { get; set; }
            public decimal QuantidadeLiquida { get; set; }
            public byte[] TimeStamp { get; set; }
            /// <summary>
            /// Value, discount, freight, insurance, other expenses and the net amounts are each set
            /// by the filler and are not derived inside the DTO.
            /// </summary>
            public decimal Valor { get; set; }
            public decimal ValorAcrescimosEDescontos { get; set; }
            public decimal ValorDesconto { get; set; }
            public decimal ValorFinalLiquido { get; set; }
            public decimal ValorFrete { get; set; }
            public decimal ValorIcms { get; set; }
            public decimal ValorIcmsSt { get; set; }
            public decimal ValorIpi { get; set; }
            public decimal ValorLiquido { get; set; }
            /// <summary>
            /// This is the only nullable amount on the item: it is null when no foreign-currency
            /// value was given. IdMoedaDaOrdemDeCompra is a separate nullable id.
            /// </summary>
            public decimal? ValorLiquidoEmMoedaEstrangeira { get; set; }
            public decimal ValorNaoReembolsavel { get; set; }
            public decimal ValorOutrasDespesas { get; set; }
            public decimal ValorRateioFrete { get; set; }
            public decimal ValorSeguro { get; set; }
            public decimal ValorUnitario { get; set; }
            public decimal ValorUnitarioMedioDaOrdemDeCompra { get; set; }
            public decimal ValorPis { get; set; }
            public decimal ValorPisSt { get; set; }
            public decimal ValorCofins { get; set; }
            public decimal ValorCofinsSt { get; set; }
            /// <summary>
            /// The ICMS CST is split into origin and destination codes, while PIS and COFINS have
            /// one CST each.
            /// </summary>
            public string CstIcmsOrigem { get; set; }
            public string CstIcmsDestino { get; set; }
            public string CstPis { get; set; }
            public string CstCofins { get; set; }
            /// <summary>
            /// Bases and rates are non-nullable, so an item without a given tax carries a base and
            /// rate of 0 rather than null.
            /// </summary>
            public decimal ValorBcIcms { get; set; }
            public decimal ValorBcIcmsSt { get; set; }
            public decimal ValorBcPis { get; set; }
            public decimal ValorBcPisSt { get; set; }
            public decimal ValorBcCofins { get; set; }
            public decimal ValorBcCofinsSt { get; set; }
            public decimal AliquotaIcms { get; set; }
            public decimal AliquotaIcmsSt { get; set; }
            public decimal AliquotaPis { get; set; }
            public decimal AliquotaPisSt { get; set; }
            public decimal AliquotaCofins { get; set; }
            public decimal AliquotaCofinsSt { get; set; }
            /// <summary>
            /// IdClassificacaoDeProduto and the ClassificacaoDoProduto object are separate
            /// properties; setting one does not update the other.
            /// </summary>
            public int? IdClassificacaoDeProduto { get; set; }
            public ClassificacaoDeProdutoDTO ClassificacaoDoProduto { get; set; }
            public ClassificacaoContabilDTO ClassificacaoContabil { get; set; }
            public ItemDeImobilizadoDTO ItemDeImobilizado { get; set; }
            public LoteDTO Lote { get; set; }
            public MesDeReferenciaDTO MesDeReferencia { get; set; }
            /// <summary>
            /// This is the IbsCbsDTO nested in IbsCbsIsDTO. It is a different type from
            /// NaturezaDeOperacaoDTO.IbsCbsDTO, which shares the short name.
            /// </summary>
            public IbsCbsIsDTO.IbsCbsDTO IbsCbs { get; set; }
            /// <summary>
            /// Product codes are copied in as strings, so leading zeros in NCM, GTIN or CEST
            /// survive.
            /// </summary>
            public string CodigoExcecaoIpiDoProduto { get; set; }
            public string CodigoNcmDoProduto { get; set; }
            public string GTINDoProduto { get; set; }
            public string Cest { get; set; }
            public string OrigemMercadoria { get; set; }
            public string NomeDoItemDeEstoque { get; set; }
            public string NomeDoLocalDeArmazenagemDeOrigem { get; set; }
            public string DescricaoCfopEntrada { get; set; }
            public string AbreviaturaDaUnidade { get; set; }
            /// <summary>
            /// The factor is null when the unit has no known conversion to kilograms, so a reader
            /// that multiplies Quantidade by it must check for null first.
            /// </summary>
            public decimal? FatorDeConversaoParaKg { get; set; }
            /// <summary>
            /// Both account ids are optional and are null when the item has no such account.
            /// </summary>
            public int? IdContaEstoque { get; set; }
            public int? IdContaCustoDespesa { get; set; }
        }

        public class ItemDeImobilizadoDTO
        {
            public int Id { get; set; }
            public string CodigoDeFrota { get; set; }
            public string Descricao { get; set; }
            public string Especialidade { get; set; }
            /// <summary>
            /// LeituraHorimetro is nullable, so an asset without an hour-meter reading carries null
            /// rather than 0.
            /// </summary>
            public decimal? LeituraHorimetro { get; set; }
        }

        public class LoteDTO
        {
            public int Id { get; set; }
            public string Numero { get; set; }
            public DateTime? DataDeValidade { get; set; }
            public byte[] TimeStamp { get; set; }
        }

        public class MesDeReferenciaDTO
        {
            /// <summary>
            /// Mes and Ano are plain ints with no range check, so values such as 0 or 13 pass
            /// through unchanged.
            /// </summary>
            public int Mes { get; set; }
            public int Ano { get; set; }
        }

        public class RetencoesDeImpostosDTO
        {
            /// <summary>
            /// The summary fields are filled separately from the lines in Itens. For example, lines
            /// of 1.5% and 3% on a base of 1000 would match a total of 4.5% and 45, but nothing
            /// here makes them match.
            /// </summary>
            public decimal PercentagemTotal { get; set; }
            public decimal ValorDaBaseDeCalculo { get; set; }
            public decimal ValorTotal { get; set; }
            /// <summary>
            /// Despite the name, Itens holds the withholding lines of the note, not note items.
            /// </summary>
            public List<RetencaoDTO> Itens { get; set; }
        }

        public class RetencaoDTO
        {
            public int Id { get; set; }
            public int IdNota { get; set; }
            /// <summary>
            /// The tax is named by free text, so grouping or matching withholdings by tax means
            /// comparing strings.
            /// </summary>
            public string NomeDoImposto { get; set; }
            public decimal Percentagem { get; set; }
            public decimal Valor { get; set; }
            public byte[] TimeStamp { get; set; }
        }

        /// <summary>
        /// A note this one refers to: a supplier's note or one of our outgoing notes.
        /// </summary>
        public class NotaReferenciadaDTO
        {
            public int Id { get; set; }
            public int IdNota { get; set; }
            /// <summary>
            /// Both ids are nullable, and nothing here requires exactly one of them to be set.
            /// </summary>
            public int? IdNotaDeFornecedorReferenciada { get; set; }
            public int? IdNotaDeSaidaReferenciada { get; set; }
        }

        public class IntegracaoDTO
        {
            public int Id { get; set; }
            public int IdNota { get; set; }
            public int IdObjeto { get; set; }
            public string TipoDeIntegracao { get; set; }
            public decimal Valor { get; set; }
        }

        public class CupomFiscalAcobertadoDTO
        {
            public int Id { get; set; }
            public int IdNotaMae { get; set; }
            public int Numero { get; set; }
            public decimal Valor { get; set; }
        }

        public class AprovacaoDeCompraSemOrdemDTO
        {
            /// <summary>
            /// Both dates are nullable, so a record can hold a request date with no evaluation
            /// date.
            /// </summary>
            public DateTime? DataDaSolicitacao { get; set; }
            public DateTime? DataDaAvaliacao { get; set; }
            public bool IsAprovada { get; set; }
            public bool IsIndeferida { get; set; }
            public bool IsPendente { get; set; }
            public string NomeDoUsuarioSolicitante { get; set; }
            public string NomeDoUsuarioAvaliador { get; set; }
        }
    }
}
