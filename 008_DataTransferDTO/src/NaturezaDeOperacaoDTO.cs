/*
 * Carries one operation nature between client and server as a plain property bag. It has a header
 * of flags and default tax codes and rates, plus three child lists: withholdings, accounting rules
 * and IBS/CBS parameters, whose rows point back through IdNaturezaDeOperacao. No member holds
 * logic, so any rule about which fields belong together is kept by the code that fills or reads
 * the DTO. The lists have no initializer and stay null until assigned.
 */
using System.Collections.Generic;

namespace DataTransfer.DTO
{
    /// <summary>
    /// An operation nature as the client edits it: flags, tax defaults, withholdings, accounting
    /// rules (by product or stock group) and the IBS/CBS parameters.
    /// </summary>
    public class NaturezaDeOperacaoDTO
    {
        /// <summary>
        /// Child rows refer back to the nature through IdNaturezaDeOperacao, which is meant to
        /// carry this value.
        /// </summary>
        public int Id { get; set; }
        public byte[] TimeStamp { get; set; }
        public string Nome { get; set; }
        public string Descricao { get; set; }
        public int IdTipo { get; set; }
        public bool IsAtiva { get; set; }
        public bool IsContabilizavel { get; set; }
        public bool IsContratoDeVendaObrigatorio { get; set; }
        public bool IsDevolucao { get; set; }
        public bool IsHabilitadoParaNFe { get; set; }
        public bool IsMovimentacaoDeMercadorias { get; set; }
        public bool IsMovimentacaoDeEstoque { get; set; }
        public bool IsGerarContasAReceber { get; set; }
        /// <summary>
        /// Tax codes are plain strings and are kept exactly as sent, including leading zeros in a
        /// CST; nothing here checks, trims or pads them.
        /// </summary>
        public string Cfop { get; set; }
        public string CEnqIpi { get; set; }
        public string CstIcms { get; set; }
        public string CstPis { get; set; }
        public string CstCofins { get; set; }
        public string CstIpi { get; set; }
        public string Csosn { get; set; }
        public string ModalidadeBcIcms { get; set; }
        public string ModalidadeBcIcmsSt { get; set; }
        /// <summary>
        /// The default rates are nullable, so an unset default (null) can be told apart from an
        /// explicit 0 rate; a reader that folds null into 0 loses that difference.
        /// </summary>
        public decimal? PercReducaoBcIcms { get; set; }
        public decimal? AliquotaIcms { get; set; }
        public decimal? AliquotaIcmsSt { get; set; }
        public decimal? AliquotaPis { get; set; }
        public decimal? AliquotaPisSt { get; set; }
        public decimal? AliquotaCofins { get; set; }
        public decimal? AliquotaCofinsSt { get; set; }
        public decimal? AliquotaIpi { get; set; }
        public decimal? PercDiferimentoIcms { get; set; }
        public string CodigoBeneficioFiscalUF { get; set; }
        public string InformacoesAdicionaisFisco { get; set; }
        public List<RetencaoDTO> Retencoes { get; set; }
        /// <summary>
        /// Each rule has both IdProduto and IdGrupoDeEstoque as nullable, so a rule can name a
        /// product, a stock group, both or neither; the DTO does not require exactly one.
        /// </summary>
        public List<RegraDeContabilizacaoDTO> RegrasDeContabilizacao { get; set; }
        /// <summary>
        /// These rows use the same product-or-group shape as the accounting rules, but situation
        /// and class are required ints, so a value that was never set arrives as 0 rather than
        /// null.
        /// </summary>
        public List<IbsCbsDTO> ParametrosIbsCbs { get; set; }

        public class ContaContabilDTO
        {
            public int Id { get; set; }
            public string Nome { get; set; }
            public string Classificacao { get; set; }
            /// <summary>
            /// CodigoReduzido is a non-nullable int beside the string Classificacao, so an account
            /// with no reduced code arrives as 0.
            /// </summary>
            public int CodigoReduzido { get; set; }
        }

        /// <summary>
        /// A withholding applied to the invoices of the nature, debited to ContaDebito.
        /// </summary>
        public class RetencaoDTO
        {
            public int Id { get; set; }
            public byte[] TimeStamp { get; set; }
            public int IdNaturezaDeOperacao { get; set; }
            public string Nome { get; set; }
            /// <summary>
            /// Percentagem is a non-nullable decimal, so an absent percentage arrives as 0, not
            /// null.
            /// </summary>
            public decimal Percentagem { get; set; }
            /// <summary>
            /// The debit account travels as a full nested object with its id, name, classification
            /// and reduced code. The accounting rules below carry account ids only.
            /// </summary>
            public ContaContabilDTO ContaDebito { get; set; }
        }

        /// <summary>
        /// The accounts of the operation value and of the stock movement, for one product or one
        /// stock group.
        /// </summary>
        public class RegraDeContabilizacaoDTO
        {
            public int Id { get; set; }
            public byte[] TimeStamp { get; set; }
            public int IdNaturezaDeOperacao { get; set; }
            public int? IdProduto { get; set; }
            public int? IdGrupoDeEstoque { get; set; }
            /// <summary>
            /// All four account ids are nullable, so a rule may fill only the operation-value pair,
            /// only the stock-movement pair, or any mix of them.
            /// </summary>
            public int? IdContaDebitoDoValorDaOperacao { get; set; }
            public int? IdContaCreditoDoValorDaOperacao { get; set; }
            public int? IdContaDebitoMovEstoque { get; set; }
            public int? IdContaCreditoMovEstoque { get; set; }
        }

        /// <summary>
        /// The IBS/CBS situation and class (and the regular ones) of one product or stock group.
        /// </summary>
        public class IbsCbsDTO
        {
            public int Id { get; set; }
            public byte[] TimeStamp { get; set; }
            public int IdNaturezaDeOperacao { get; set; }
            public int? IdProduto { get; set; }
            public int? IdGrupoDeEstoque { get; set; }
            public int IdSituacaoTributaria { get; set; }
            public int IdClasseTributaria { get; set; }
            /// <summary>
            /// The regular situation and class are optional, unlike the required pair above, so
            /// null here means "none given".
            /// </summary>
            public int? IdSituacaoTributariaRegular { get; set; }
            public int? IdClasseTributariaRegular { get; set; }
        }
    }
}
