/*
 * Carries an outgoing invoice between client and server as nested property bags. It has the header
 * with its NF-e and SEFAZ fields and totals, and items with ICMS, IPI, PIS, COFINS and IBS/CBS
 * figures, source fields and contract allocations. At note level it also holds installments,
 * volumes, events, referenced keys and withholdings. The full NaturezaDeOperacaoDTO is embedded
 * beside IdNaturezaDeOperacao, and child rows point back through IdNota, with per-item children
 * also using IdItemDeNota. No member computes anything, so every total holds whatever the filler
 * set.
 */
using System;
using System.Collections.Generic;

namespace DataTransfer.DTO
{
    /// <summary>
    /// An outgoing invoice (NF-e de saída) as the client edits and reads it: header, SEFAZ status,
    /// totals, items with their taxes, origins and contract allocations, installments, volumes,
    /// NF-e events, referenced NF-e, withholdings and the agricultural data of the NF-e.
    /// </summary>
    public class NotaFiscalDeSaidaDTO
    {
        public int Id { get; set; }
        public byte[] TimeStamp { get; set; }
        public int IdEmpresa { get; set; }
        /// <summary>
        /// Tipo as an object and TipoDeNotaFiscal as an int sit side by side and are not linked.
        /// </summary>
        public TipoDTO Tipo { get; set; }
        public int TipoDeNotaFiscal { get; set; }
        public int IdNaturezaDeOperacao { get; set; }
        /// <summary>
        /// The embedded nature and IdNaturezaDeOperacao are independent properties; changing the id
        /// does not replace or reload the object.
        /// </summary>
        public NaturezaDeOperacaoDTO NaturezaDeOperacao { get; set; }
        public int IdCliente { get; set; }
        public int? IdAnoAgricola { get; set; }
        public int? IdInscricaoEstadual { get; set; }
        public int? IdPedido { get; set; }
        public int? IdPesagem { get; set; }
        public int? IdLocalDeEntrega { get; set; }
        /// <summary>
        /// LocalDeEntrega and IdLocalDeEntrega are likewise separate, so one can be set while the
        /// other is null.
        /// </summary>
        public ClienteFornecedorDTO LocalDeEntrega { get; set; }
        public int? IdTransportadora { get; set; }
        public int? IdUnidadeDaFederacaoDoVeiculo { get; set; }
        public int? IdUnidadeDaFederacaoDoReboque { get; set; }
        public string PlacaDoVeiculo { get; set; }
        public string PlacaDoReboque { get; set; }
        public int? ModalidadeFrete { get; set; }
        public DateTime DataDeEmissao { get; set; }
        public DateTime DataDeSaida { get; set; }
        public DateTime? DataDeCarregamento { get; set; }
        public DateTime? DataPrevistaDeEntrega { get; set; }
        /// <summary>
        /// Number and series are strings here, unlike the int number of the purchase note, so any
        /// leading zeros are kept.
        /// </summary>
        public string NumeroNotaFiscal { get; set; }
        public string SerieNotaFiscal { get; set; }
        public int? Finalidade { get; set; }
        /// <summary>
        /// IsConsumidorFinal is a nullable int, not a bool, so it can be null or hold any integer,
        /// not just 0 and 1.
        /// </summary>
        public int? IsConsumidorFinal { get; set; }
        public bool DispensaConfirmacao { get; set; }
        public string ChaveDeAcesso { get; set; }
        public string SituacaoNFe { get; set; }
        public string NumeroReciboSefaz { get; set; }
        /// <summary>
        /// SEFAZ codes are kept as strings, so comparisons against them are text comparisons.
        /// </summary>
        public string CodigoSituacaoSefaz { get; set; }
        public string MotivoRejeicaoSefaz { get; set; }
        public string InformacoesAdicionaisFisco { get; set; }
        public string InformacoesComplementares { get; set; }
        public string Observacoes { get; set; }
        public decimal ValorTotalDosProdutos { get; set; }
        public decimal ValorAcrescimosEDescontos { get; set; }
        public decimal ValorLiquido { get; set; }
        public decimal ValorTotalDasRetencoes { get; set; }
        /// <summary>
        /// The header totals are separate fields, and none of them is derived from the items or
        /// from each other in this class.
        /// </summary>
        public decimal ValorTotalParaRecebimento { get; set; }
        public List<ItemDTO> Itens { get; set; }
        public List<DuplicataDTO> Duplicatas { get; set; }
        public List<VolumeDTO> Volumes { get; set; }
        public List<EventoDTO> Eventos { get; set; }
        public List<NotaReferenciadaDTO> NotasReferenciadas { get; set; }
        public List<RetencaoDTO> Retencoes { get; set; }
        public DadosAgropecuariosNFeDTO DadosAgropecuarios { get; set; }

        /// <summary>
        /// The agricultural data as stored (JSON of the business object), read before it is turned
        /// into DadosAgropecuarios.
        /// </summary>
        public string DadosAgropecuariosSerializados { get; set; }

        /// <summary>
        /// A change of the installments that needs approval; while it is set, Duplicatas are not
        /// rebuilt from this DTO.
        /// </summary>
        public AlteracaoDeDuplicatasDTO AlteracaoDeDuplicatas { get; set; }

        public class TipoDTO
        {
            public int Id { get; set; }
            public string Nome { get; set; }
        }

        public class ItemDeEstoqueDTO
        {
            public int Id { get; set; }
            public string Nome { get; set; }
        }

        public class LoteDTO
        {
            public int Id { get; set; }
            public string Numero { get; set; }
        }

        /// <summary>
        /// The account, cost centre and business unit an item is debited or credited to.
        /// </summary>
        public class CodificacaoContabilDTO
        {
            /// <summary>
            /// Only the account is required; cost centre and business unit may be null.
            /// </summary>
            public int IdContaContabil { get; set; }
            public int? IdCentroDeCusto { get; set; }
            public int? IdUnidadeDeNegocio { get; set; }
        }

        public class ItemDTO
        {
            public int Id { get; set; }
            public byte[] TimeStamp { get; set; }
            public int IdNota { get; set; }
            /// <summary>
            /// Stock item and lot travel as small id-and-name objects, and either may be null.
            /// </summary>
            public ItemDeEstoqueDTO ItemDeEstoque { get; set; }
            public LoteDTO Lote { get; set; }
            public int? IdUnidadeDeMedida { get; set; }
            public int? IdLocalDeArmazenagem { get; set; }
            /// <summary>
            /// The links to romaneio, rural property and service contract are optional and are null
            /// when the item has none.
            /// </summary>
            public int? IdRomaneio { get; set; }
            public int? IdImovelRural { get; set; }
            public int? IdContratoDeServicos { get; set; }
            /// <summary>
            /// CfopSaida is a nullable int, while the nature's Cfop is a string, so copying a CFOP
            /// between them needs a conversion.
            /// </summary>
            public int? CfopSaida { get; set; }
            public decimal Quantidade { get; set; }
            public bool IsIsentoDeRetencoes { get; set; }
            /// <summary>
            /// Debit and credit codifications are separate objects, each null until set.
            /// </summary>
            public CodificacaoContabilDTO CodificacaoDoDebito { get; set; }
            public CodificacaoContabilDTO CodificacaoDoCredito { get; set; }
            public string CodigoBeneficioFiscalUF { get; set; }
            public string Especificacoes { get; set; }
            public string InformacoesAdicionais { get; set; }
            public string CstIcms { get; set; }
            public string CstPis { get; set; }
            public string CstCofins { get; set; }
            public string CstIpi { get; set; }
            public string Csosn { get; set; }
            public string CEnqIpi { get; set; }
            public string ModalidadeBcIcms { get; set; }
            public string ModalidadeBcIcmsSt { get; set; }
            public string MotivoDesoneracaoIcms { get; set; }
            public decimal ValorUnitario { get; set; }
            public decimal ValorTotal { get; set; }
            public decimal ValorDesconto { get; set; }
            public decimal ValorFrete { get; set; }
            public decimal ValorSeguro { get; set; }
            public decimal ValorOutrasDespesas { get; set; }
            public decimal ValorAcrescimosEDescontos { get; set; }
            public decimal ValorLiquido { get; set; }
            /// <summary>
            /// Bases, rates and tax amounts are non-nullable decimals, so a tax that does not apply
            /// reads 0 rather than null.
            /// </summary>
            public decimal PercReducaoBcIcms { get; set; }
            public decimal PercDiferimentoIcms { get; set; }
            public decimal ValorBcIcms { get; set; }
            public decimal ValorBcIcmsSt { get; set; }
            /// <summary>
            /// Destination-state, interstate and exempted ICMS figures are kept apart from the
            /// ordinary ICMS base, rate and amount.
            /// </summary>
            public decimal ValorBcIcmsUfDestino { get; set; }
            public decimal ValorBcIcmsDesonerado { get; set; }
            public decimal ValorBcPis { get; set; }
            public decimal ValorBcPisSt { get; set; }
            public decimal ValorBcCofins { get; set; }
            public decimal ValorBcCofinsSt { get; set; }
            public decimal AliquotaIcms { get; set; }
            public decimal AliquotaIcmsSt { get; set; }
            public decimal AliquotaIcmsUfDestino { get; set; }
            public decimal AliquotaIcmsInterestadual { get; set; }
            public decimal AliquotaIcmsDesonerado { get; set; }
            public decimal AliquotaPis { get; set; }
            public decimal AliquotaPisSt { get; set; }
            public decimal AliquotaCofins { get; set; }
            public decimal AliquotaCofinsSt { get; set; }
            public decimal AliquotaIpi { get; set; }
            public decimal ValorIcms { get; set; }
            public decimal ValorIcmsSt { get; set; }
            public decimal ValorIcmsUfDestino { get; set; }
            public decimal ValorIcmsDesonerado { get; set; }
            public decimal ValorIpi { get; set; }
            public decimal ValorPis { get; set; }
            public decimal ValorPisSt { get; set; }
            public decimal ValorCofins { get; set; }
            public decimal ValorCofinsSt { get; set; }
            /// <summary>
            /// IBS/CBS figures come as one object of type IbsCbsIsDTO.IbsCbsIsDTO, a different type
            /// from the IbsCbs property of the purchase item.
            /// </summary>
            public IbsCbsIsDTO.IbsCbsIsDTO IbsCbsIs { get; set; }
            public List<LavouraDeOrigemDTO> LavourasDeOrigem { get; set; }
            public List<ApropriacaoAContratoDTO> ApropriacoesAContratos { get; set; }
        }

        /// <summary>
        /// A field (lavoura) the product of an item came from.
        /// </summary>
        public class LavouraDeOrigemDTO
        {
            public int Id { get; set; }
            public int IdNota { get; set; }
            public int IdItemDeNota { get; set; }
            public int IdLavoura { get; set; }
            /// <summary>
            /// Percentagem and Quantidade are both stored, and neither is derived from the other
            /// here. For example, two fields at 60% and 40% of 1000 kg would have their 600 and 400
            /// set by the filler.
            /// </summary>
            public decimal Percentagem { get; set; }
            public decimal Quantidade { get; set; }
        }

        /// <summary>
        /// The part of an item delivered under a grain sale contract.
        /// </summary>
        public class ApropriacaoAContratoDTO
        {
            public int Id { get; set; }
            public int IdNota { get; set; }
            public int IdItemDeNota { get; set; }
            public int IdContrato { get; set; }
            /// <summary>
            /// The contract number and description sit beside IdContrato and are not refreshed from
            /// it.
            /// </summary>
            public string NumeroDoContrato { get; set; }
            public string DescricaoDoContrato { get; set; }
            public decimal Quantidade { get; set; }
            public decimal ValorTotal { get; set; }
            public decimal ValorLiquido { get; set; }
        }

        /// <summary>
        /// An installment; IdPrevisao is the receivable forecast it settles, FormaDeBaixaDaPrevisao how ("Excluir" or "Atualizar o valor").
        /// </summary>
        public class DuplicataDTO
        {
            /// <summary>
            /// IdContaAReceber ties the installment to its receivable, and IdNota ties it to the
            /// note.
            /// </summary>
            public int IdContaAReceber { get; set; }
            public int IdNota { get; set; }
            /// <summary>
            /// IdPrevisao is null when the installment settles no forecast.
            /// </summary>
            public int? IdPrevisao { get; set; }
            public string FormaDeBaixaDaPrevisao { get; set; }
            public int NumeroParcela { get; set; }
            public DateTime DataVencimento { get; set; }
            /// <summary>
            /// Valor and ValorDasRetencoes are separate amounts per installment.
            /// </summary>
            public decimal Valor { get; set; }
            public decimal ValorDasRetencoes { get; set; }
        }

        public class VolumeDTO
        {
            public int Id { get; set; }
            public int IdNota { get; set; }
            public string Especie { get; set; }
            /// <summary>
            /// Weights and quantity are nullable, so a volume may give only its species.
            /// </summary>
            public decimal? PesoBruto { get; set; }
            public decimal? PesoLiquido { get; set; }
            public int? Quantidade { get; set; }
        }

        /// <summary>
        /// An NF-e event (sending, authorization, rejection, cancellation, correction letter) and what SEFAZ returned.
        /// </summary>
        public class EventoDTO
        {
            public int Id { get; set; }
            public int IdNota { get; set; }
            public string TipoDeEvento { get; set; }
            public string NomeEvento { get; set; }
            /// <summary>
            /// DataEHora is non-nullable, so an event read without a time arrives as
            /// DateTime.MinValue.
            /// </summary>
            public DateTime DataEHora { get; set; }
            public string CodigoSituacao { get; set; }
            public string NumeroProtocolo { get; set; }
            public string ChaveDeAcesso { get; set; }
            /// <summary>
            /// The event's XML is carried as one string inside the DTO.
            /// </summary>
            public string ArquivoXml { get; set; }
        }

        public class NotaReferenciadaDTO
        {
            public int Id { get; set; }
            public int IdNota { get; set; }
            /// <summary>
            /// A referenced note is identified only by its access key here, whereas the purchase
            /// DTO refers to notes by id.
            /// </summary>
            public string ChaveDeAcesso { get; set; }
        }

        public class RetencaoDTO
        {
            public int Id { get; set; }
            public int IdNota { get; set; }
            /// <summary>
            /// IdContaDebito is a bare account id, whereas the nature's withholding carries its
            /// account as a full ContaContabilDTO.
            /// </summary>
            public int IdContaDebito { get; set; }
            public string NomeDaRetencao { get; set; }
            public decimal Percentagem { get; set; }
            public decimal Valor { get; set; }
        }

        /// <summary>
        /// The agricultural data of the NF-e: the pesticide prescriptions ("Defensivos") or the animal
        /// or plant transit guide ("Guia de Trânsito").
        /// </summary>
        public class DadosAgropecuariosNFeDTO
        {
            /// <summary>
            /// Tipo is free text. GuiaDeTransito and Defensivos both exist as properties, and
            /// nothing here keeps only the one that matches Tipo.
            /// </summary>
            public string Tipo { get; set; }
            public GuiaDeTransitoDTO GuiaDeTransito { get; set; }
            public List<DefensivoDTO> Defensivos { get; set; }

            public class DefensivoDTO
            {
                /// <summary>
                /// Each prescription pairs its number with the responsible person's CPF, both kept
                /// as strings.
                /// </summary>
                public string NumeroDoReceituario { get; set; }
                public string CpfDoResponsavel { get; set; }
            }

            public class GuiaDeTransitoDTO
            {
                /// <summary>
                /// This Tipo is an int, unlike the string Tipo of the enclosing agricultural data.
                /// </summary>
                public int Tipo { get; set; }
                public string UFDeEmissao { get; set; }
                public string Serie { get; set; }
                public string Numero { get; set; }
            }
        }
    }
}
