/*
 * Carries the MDF-e id, issue date, access key, authorization protocol number and XML file, like
 * the CT-e notice plus a date.
 */
using System;

namespace DataTransfer.DTO
{
    /// <summary>
    /// SEFAZ authorised the MDF-e.
    /// </summary>
    public class AvisoDeAutorizacaoDeUsoDeMDFeDTO
    {
        public int IdMDFe { get; set; }
        public DateTime DataDeEmissao { get; set; }
        public string ChaveDeAcesso { get; set; }
        public string NumeroProtocoloAutorizacao { get; set; }
        public string ArquivoXml { get; set; }
    }
}
