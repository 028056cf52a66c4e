using System;

namespace DataTransfer.DTO
{
    /// <summary>
    /// An event of an NF-e as the SEFAZ distribution returns it (type, manifestation code,
    /// protocol, receipt date and the event's XML), such as the registration of an export.
    /// It is also each document of the distribution to a recipient, by NSU: the summary of an NF-e
    /// (TipoDeSchema "resNFe"), the whole NF-e ("procNFe", IsContemNFe) or an event.
    /// </summary>
    public class ResumoNFeDTO
    {
        public string Nsu { get; set; }

        public string TipoDeSchema { get; set; }

        public bool IsContemNFe { get; set; }

        public string ChaveDeAcesso { get; set; }

        public string CnpjCpfDestinatario { get; set; }

        public string Cnpj { get; set; }

        public string Cpf { get; set; }

        public string RazaoSocial { get; set; }

        public string InscricaoEstadual { get; set; }

        public DateTime DataDeEmissao { get; set; }

        public int TipoDeOperacao { get; set; }

        public decimal Valor { get; set; }

        public string DigestValue { get; set; }

        public int SituacaoNFe { get; set; }

        public string TipoDeEvento { get; set; }

        public int CodigoManifestacao { get; set; }

        public string NumeroDoProtocolo { get; set; }

        public DateTime DataDoRecebimento { get; set; }

        public string ArquivoXml { get; set; }
    }
}
