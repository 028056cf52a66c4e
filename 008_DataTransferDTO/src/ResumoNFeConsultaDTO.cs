/*
 * Carries one stored NF-e summary to the client for both the list and the detail view. It holds
 * plain properties with no logic. Every value is whatever the server fills in.
 */
using System;

namespace DataTransfer.DTO
{
    /// <summary>
    /// A stored NF-e summary as the list and the detail show it.
    /// </summary>
    public class ResumoNFeConsultaDTO
    {
        public int Id { get; set; }
        public string Nsu { get; set; }
        public string ChaveDeAcesso { get; set; }
        public string CnpjCpfEmitente { get; set; }
        public string RazaoSocial { get; set; }
        public string InscricaoEstadual { get; set; }
        public string NumeroNotaFiscal { get; set; }
        public string SerieNotaFiscal { get; set; }
        public string NaturezaDaOperacao { get; set; }
        public DateTime DataDeEmissao { get; set; }
        /// <summary>
        /// Nullable, unlike DataDeEmissao, so a summary can be shown before any receipt date
        /// exists.
        /// </summary>
        public DateTime? DataDoRecebimento { get; set; }
        public int TipoDeOperacao { get; set; }
        public decimal Valor { get; set; }
        public int SituacaoNFe { get; set; }
        public int CodigoManifestacao { get; set; }
        /// <summary>
        /// Kept beside CodigoManifestacao, so the client gets the code and its text without a
        /// lookup of its own.
        /// </summary>
        public string Manifestacao { get; set; }
        public string CnpjCpfDestinatario { get; set; }
        public string InscricaoEstadualDestinatario { get; set; }
        public bool IsXmlArmazenado { get; set; }
        public string ArquivoXml { get; set; }
    }
}
