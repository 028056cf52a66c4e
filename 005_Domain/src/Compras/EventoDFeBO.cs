/*
 * Holds one fiscal-document event received through distribution, as properties whose setters store
 * a new value and raise OnPropertyChanged only when it differs from the stored one. Atualiza
 * copies every field of a ResumoNFeDTO through those setters, so listeners hear only about the
 * fields that the new summary actually changes.
 */
using System;
using DataTransfer.DTO;

namespace Domain.Compras
{
    /// <summary>
    /// An event of an electronic fiscal document addressed to the company, as the SEFAZ
    /// distribution service delivers it: one per NSU (sequence number) of the recipient.
    /// </summary>
    public class EventoDFeBO : BasicBO
    {
        private string nsu;
        private string chaveDeAcesso;
        private DateTime dataDeEmissao;
        private int tipoDeOperacao;
        private DateTime dataDoRecebimento;
        private string numeroDoProtocolo;
        private int situacaoNFe;
        private int codigoManifestacao;
        private string cnpjCpfDestinatario;
        private string arquivoXml;

        public string Nsu
        {
            get => nsu;
            set
            {
                // The comparison is ordinal, so NSUs that differ only in leading zeros, such as
                // "000123" and "123", count as a change and notify. Null over null, or the same
                // text again, returns before anything is stored.
                if (string.Equals(nsu, value, StringComparison.Ordinal))
                {
                    return;
                }
                nsu = value;
                OnPropertyChanged(nameof(Nsu));
            }
        }

        public string ChaveDeAcesso
        {
            get => chaveDeAcesso;
            set
            {
                if (string.Equals(chaveDeAcesso, value, StringComparison.Ordinal))
                {
                    return;
                }
                chaveDeAcesso = value;
                OnPropertyChanged(nameof(ChaveDeAcesso));
            }
        }

        public DateTime DataDeEmissao
        {
            get => dataDeEmissao;
            set
            {
                // DateTime.Equals compares ticks and ignores Kind. A value that differs from the
                // stored one only in Kind counts as equal, so it is neither stored nor notified,
                // and the old Kind stays.
                if (DateTime.Equals(dataDeEmissao, value))
                {
                    return;
                }
                dataDeEmissao = value;
                OnPropertyChanged(nameof(DataDeEmissao));
            }
        }

        public int TipoDeOperacao
        {
            get => tipoDeOperacao;
            set
            {
                // Setting the current operation type again returns here, so no notification fires
                // for it.
                if (tipoDeOperacao == value)
                {
                    return;
                }
                tipoDeOperacao = value;
                OnPropertyChanged(nameof(TipoDeOperacao));
            }
        }

        public DateTime DataDoRecebimento
        {
            get => dataDoRecebimento;
            set
            {
                if (DateTime.Equals(dataDoRecebimento, value))
                {
                    return;
                }
                dataDoRecebimento = value;
                OnPropertyChanged(nameof(DataDoRecebimento));
            }
        }

        public string NumeroDoProtocolo
        {
            get => numeroDoProtocolo;
            set
            {
                if (string.Equals(numeroDoProtocolo, value, StringComparison.Ordinal))
                {
                    return;
                }
                numeroDoProtocolo = value;
                OnPropertyChanged(nameof(NumeroDoProtocolo));
            }
        }

        public int SituacaoNFe
        {
            get => situacaoNFe;
            set
            {
                if (situacaoNFe == value)
                {
                    return;
                }
                situacaoNFe = value;
                OnPropertyChanged(nameof(SituacaoNFe));
            }
        }

        public int CodigoManifestacao
        {
            get => codigoManifestacao;
            set
            {
                if (codigoManifestacao == value)
                {
                    return;
                }
                codigoManifestacao = value;
                OnPropertyChanged(nameof(CodigoManifestacao));
            }
        }

        public string CnpjCpfDestinatario
        {
            get => cnpjCpfDestinatario;
            set
            {
                if (string.Equals(cnpjCpfDestinatario, value, StringComparison.Ordinal))
                {
                    return;
                }
                cnpjCpfDestinatario = value;
                OnPropertyChanged(nameof(CnpjCpfDestinatario));
            }
        }

        public string ArquivoXml
        {
            get => arquivoXml;
            set
            {
                // The whole XML text is compared character by character on each assignment. An
                // identical document read again costs a full comparison but raises nothing.
                if (string.Equals(arquivoXml, value, StringComparison.Ordinal))
                {
                    return;
                }
                arquivoXml = value;
                OnPropertyChanged(nameof(ArquivoXml));
            }
        }

        /// <summary>
        /// Takes the document of the distribution under its NSU.
        /// </summary>
        public void Atualiza(ResumoNFeDTO resumo)
        {
            // A null resumo throws NullReferenceException here, before any field changes. After
            // this line each assignment goes through its setter, so a summary equal to the stored
            // data raises no notification at all.
            Nsu = resumo.Nsu;
            ChaveDeAcesso = resumo.ChaveDeAcesso;
            DataDeEmissao = resumo.DataDeEmissao;
            TipoDeOperacao = resumo.TipoDeOperacao;
            DataDoRecebimento = resumo.DataDoRecebimento;
            NumeroDoProtocolo = resumo.NumeroDoProtocolo;
            SituacaoNFe = resumo.SituacaoNFe;
            // The summary's manifestation code replaces any code set on this object before the
            // call, including one set locally.
            CodigoManifestacao = resumo.CodigoManifestacao;
            CnpjCpfDestinatario = resumo.CnpjCpfDestinatario;
            ArquivoXml = resumo.ArquivoXml;
        }
    }
}
