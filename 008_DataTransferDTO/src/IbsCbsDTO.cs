/*
 * Carries the IBS/CBS group of one document or item between client and server as plain properties
 * with no logic. Origem and IdOrigem tie the group to the record that owns it, while Id with
 * TimeStamp identify the saved group. The situation and class are nested SituacaoTributariaDTO and
 * ClasseTributariaDTO objects, with a second pair of the same types for the regular taxation.
 * Every amount and rate is a nullable decimal, and IbsCbsIsDTO pairs this group with the selective
 * tax.
 */
using DataTransfer.DTO;

namespace DataTransfer.DTO.IbsCbsIsDTO
{
    /// <summary>
    /// The IBS/CBS group of a document or item as the client edits it: the situation and class
    /// (and the regular ones, when the taxation is regular) and the bases, rates and values.
    /// </summary>
    public class IbsCbsDTO
    {
        public int Id { get; set; }
        public byte[] TimeStamp { get; set; }
        /// <summary>
        /// Origem names the kind of record that owns this group and IdOrigem its key, so it is this
        /// pair, not Id, that links the group to its document or item.
        /// </summary>
        public string Origem { get; set; }
        public int IdOrigem { get; set; }
        public SituacaoTributariaDTO SituacaoTributaria { get; set; }
        public ClasseTributariaDTO ClasseTributaria { get; set; }
        /// <summary>
        /// Uses the same DTO types as the pair above, so a regular situation and class are edited
        /// like the main ones, and they are null when absent.
        /// </summary>
        public SituacaoTributariaDTO SituacaoTributariaRegular { get; set; }
        public ClasseTributariaDTO ClasseTributariaRegular { get; set; }
        /// <summary>
        /// Nullable like every value below: null means not filled, which a client must not read as
        /// zero.
        /// </summary>
        public decimal? VBC { get; set; }
        public decimal? PIBSUF { get; set; }
        public decimal? PDifIBSUF { get; set; }
        public decimal? VDifIBSUF { get; set; }
        public decimal? VDevTribIBSUF { get; set; }
        public decimal? PRedAliqIBSUF { get; set; }
        public decimal? PAliqEfetIBSUF { get; set; }
        public decimal? VIBSUF { get; set; }
        /// <summary>
        /// The Mun fields repeat the UF ones field for field, in the same order.
        /// </summary>
        public decimal? PIBSMun { get; set; }
        public decimal? PDifIBSMun { get; set; }
        public decimal? VDifIBSMun { get; set; }
        public decimal? VDevTribIBSMun { get; set; }
        public decimal? PRedAliqIBSMun { get; set; }
        public decimal? PAliqEfetIBSMun { get; set; }
        public decimal? VIBSMun { get; set; }
        /// <summary>
        /// Stands alone between the Mun and CBS groups; nothing here sums it from VIBSUF and
        /// VIBSMun, so whoever fills the DTO must set it.
        /// </summary>
        public decimal? VIBS { get; set; }
        /// <summary>
        /// The CBS fields follow the same pattern as the UF and Mun ones, without a suffix.
        /// </summary>
        public decimal? PCBS { get; set; }
        public decimal? PDifCBS { get; set; }
        public decimal? VDifCBS { get; set; }
        public decimal? VDevTribCBS { get; set; }
        public decimal? PRedAliqCBS { get; set; }
        public decimal? PAliqEfetCBS { get; set; }
        public decimal? VCBS { get; set; }
        public decimal? VBCCredPres { get; set; }
        /// <summary>
        /// A string code, unlike the nullable decimals around it.
        /// </summary>
        public string CCredPres { get; set; }
        public decimal? PCredPresIBS { get; set; }
        public decimal? VCredPresIBS { get; set; }
        public decimal? VCredPresCondSusIBS { get; set; }
        public decimal? PCredPresCBS { get; set; }
        public decimal? VCredPresCBS { get; set; }
        public decimal? VCredPresCondSusCBS { get; set; }
        /// <summary>
        /// The Monofasia fields come in three sets (plain, Retencao, Retida), each with its own
        /// quantity base, an IBS and a CBS ad rem rate and the values; nothing here multiplies base
        /// by rate.
        /// </summary>
        public decimal? QBcMonofasia { get; set; }
        public decimal? AliquotaAdRemIbs { get; set; }
        public decimal? AliquotaAdRemCbs { get; set; }
        public decimal? ValorIbsMonofasico { get; set; }
        public decimal? ValorCbsMonofasica { get; set; }
        public decimal? QBcMonofasiaRetencao { get; set; }
        public decimal? AliquotaAdRemIbsRetencao { get; set; }
        public decimal? ValorIbsMonofasicoRetencao { get; set; }
        public decimal? AliquotaAdRemCbsRetencao { get; set; }
        public decimal? ValorCbsMonofasicaRetencao { get; set; }
        public decimal? QBcMonofasiaRetida { get; set; }
        public decimal? AliquotaAdRemIbsRetida { get; set; }
        public decimal? ValorIbsMonofasicoRetido { get; set; }
        public decimal? AliquotaAdRemCbsRetida { get; set; }
        public decimal? ValorCbsMonofasicaRetida { get; set; }
        public decimal? PercDiferimentoIbsMonofasia { get; set; }
        public decimal? ValorIbsMonofasicoDiferido { get; set; }
        public decimal? PercDiferimentoCbsMonofasia { get; set; }
        public decimal? ValorCbsMonofasicaDiferida { get; set; }
        /// <summary>
        /// Item totals are stored as given, not derived from the sets above.
        /// </summary>
        public decimal? ValorTotalIbsMonofasicoItem { get; set; }
        public decimal? ValorTotalCbsMonofasicaItem { get; set; }
        public decimal? VIBSTransfCred { get; set; }
        public decimal? VCBSTransfCred { get; set; }
        /// <summary>
        /// Both are strings, so their format is set by whoever fills them.
        /// </summary>
        public string CompetApurCredPresIBSZFM { get; set; }
        public string TpCredPresIBSZFM { get; set; }
        public decimal? VCredPresIBSZFM { get; set; }
        /// <summary>
        /// The Reg fields pair an effective rate with a value for UF, Mun and CBS in turn.
        /// </summary>
        public decimal? PAliqEfetRegIBSUF { get; set; }
        public decimal? VTribRegIBSUF { get; set; }
        public decimal? PAliqEfetRegIBSMun { get; set; }
        public decimal? VTribRegIBSMun { get; set; }
        public decimal? PAliqEfetRegCBS { get; set; }
        public decimal? VTribRegCBS { get; set; }
    }
}
