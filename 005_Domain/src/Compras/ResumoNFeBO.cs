using System;
using Constants.VO;
using DataTransfer.DTO;

namespace Domain.Compras
{
    /// <summary>
    /// The summary of an NF-e issued against one of our companies, one per access key, kept from
    /// the SEFAZ document distribution: the newest document read for the key (by NSU) updates it,
    /// and the recipient registers its manifestation on it.
    /// </summary>
    public class ResumoNFeBO : BasicBO
    {
        public Guid Uid { get; set; }
        public string Nsu { get; set; }
        public string ChaveDeAcesso { get; set; }
        public string Cnpj { get; set; }
        public string Cpf { get; set; }
        public string RazaoSocial { get; set; }
        public string InscricaoEstadual { get; set; }
        public DateTime DataDeEmissao { get; set; }
        public int TipoDeOperacao { get; set; }
        public decimal Valor { get; set; }
        public string DigestValue { get; set; }
        public DateTime? DataDoRecebimento { get; set; }
        public int SituacaoNFe { get; set; }
        public int CodigoManifestacao { get; set; }
        public string CnpjCpfDestinatario { get; set; }
        public string ArquivoXml { get; set; }
        public string NumeroNotaFiscal { get; set; }
        public string SerieNotaFiscal { get; set; }
        public string InscricaoEstadualDestinatario { get; set; }
        public string NaturezaDaOperacao { get; set; }

        /// <summary>
        /// Takes a document of the distribution for this key: its NSU always; the issuer, value
        /// and situation from a summary or a whole NF-e; the XML from a whole NF-e; a manifestation
        /// code from an event that brings one.
        /// </summary>
        public void Atualiza(ResumoNFeDTO resumo)
        {
            if (Uid == Guid.Empty)
            {
                Uid = Guid.NewGuid();
            }
            Nsu = resumo.Nsu;
            ChaveDeAcesso = resumo.ChaveDeAcesso;
            CnpjCpfDestinatario = resumo.CnpjCpfDestinatario ?? CnpjCpfDestinatario;
            if (resumo.TipoDeSchema == "resNFe" || resumo.TipoDeSchema == "procNFe")
            {
                Cnpj = resumo.Cnpj;
                Cpf = resumo.Cpf;
                RazaoSocial = resumo.RazaoSocial;
                InscricaoEstadual = resumo.InscricaoEstadual;
                DataDeEmissao = resumo.DataDeEmissao;
                TipoDeOperacao = resumo.TipoDeOperacao;
                Valor = resumo.Valor;
                DigestValue = resumo.DigestValue;
                SituacaoNFe = resumo.SituacaoNFe;
                DataDoRecebimento = resumo.DataDoRecebimento;
            }
            if (resumo.IsContemNFe)
            {
                ArquivoXml = resumo.ArquivoXml;
            }
            if (resumo.CodigoManifestacao != 0)
            {
                CodigoManifestacao = resumo.CodigoManifestacao;
            }
        }

        public void RegistraManifestacao(int codigoManifestacao)
        {
            if (TipoDeManifestacaoDoDestinatarioVO.Tipo(codigoManifestacao) == null)
                throw new Exception("Tipo de manifestação do destinatário inválido!");
            CodigoManifestacao = codigoManifestacao;
        }
    }
}
