// Stand-in for TecnoSpeed's spdNFeX (the NF-e component that signs, sends to SEFAZ and prints),
// with only the members NFeService calls. It signs with the certificate it is given
// (CaminhoCertificado/SenhaCertificado, XML-DSig over infNFe or infEvento), sends to the stand-in of
// SEFAZ's authorisation and event services (SefazStandIn), keeps what SEFAZ returns in
// DiretorioXmlDestinatario as "<key>-nfe.xml" and "<key>-cce.xml" as the component does, and
// prints the DANFE and the correction letter as plain PDF renderings of the document.
// Settings that only tune the real component (servers files, schemas, templates, HTTP libraries,
// print layout) are kept and not used.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography.Xml;
using System.Xml;
using System.Xml.Linq;
using NFeDataSetX;

namespace NFeX
{
    /// <summary>
    /// Signs with the .NET SignedXml classes and hands each batch and event straight to
    /// SefazStandIn as an in-process call, whereas SEFAZ is reached through SOAP web services over
    /// HTTPS with a client certificate, so no network, TLS or timeout failure can arise through
    /// this stub.
    /// </summary>
    public enum Ambiente { akProducao, akHomologacao }

    public enum ModoOperacaoNFe { moNormal, moSVCAN, moSVCRS }

    public interface IspdNFeX
    {
        string EnviarCCe(string chaveNota, string correcao, string dataHoraEvento, string codigoOrgao, string idLote, int sequenciaEvento, string fusoHorario);
    }

    public class spdNFeX : IspdNFeX
    {
        static readonly XNamespace ns = spdNFeDataSetX.Ns;
        static readonly Dictionary<string, int> codigosUF = new Dictionary<string, int>
        {
            ["RO"] = 11, ["AC"] = 12, ["AM"] = 13, ["RR"] = 14, ["PA"] = 15, ["AP"] = 16, ["TO"] = 17, ["MA"] = 21, ["PI"] = 22,
            ["CE"] = 23, ["RN"] = 24, ["PB"] = 25, ["PE"] = 26, ["AL"] = 27, ["SE"] = 28, ["BA"] = 29, ["MG"] = 31, ["ES"] = 32,
            ["RJ"] = 33, ["SP"] = 35, ["PR"] = 41, ["SC"] = 42, ["RS"] = 43, ["MS"] = 50, ["MT"] = 51, ["GO"] = 52, ["DF"] = 53,
        };

        public Ambiente Ambiente { get; set; } = Ambiente.akHomologacao;
        public ModoOperacaoNFe ModoOperacao { get; set; }
        public string UF { get; set; }
        public string CNPJ { get; set; }
        public string CaminhoCertificado { get; set; }
        public string SenhaCertificado { get; set; }
        public string DiretorioXmlDestinatario { get; set; }
        public string LogotipoEmitente { get; set; }
        public string FraseContingencia { get; set; }
        public string FraseHomologacao { get; set; }
        public bool AnexarDanfePDF { get; set; }
        public string ArquivoServidoresHom { get; set; }
        public string ArquivoServidoresProd { get; set; }
        public string DiretorioEsquemas { get; set; }
        public string DiretorioLog { get; set; }
        public string DiretorioTemplates { get; set; }
        public string DiretorioLogErro { get; set; }
        public string DiretorioTemporario { get; set; }
        public string DiretorioDownloads { get; set; }
        public string ModeloRetrato { get; set; }
        public string ModeloPaisagem { get; set; }
        public bool ValidarEsquemaAntesEnvio { get; set; }
        public bool ImprimirDuplicata { get; set; }
        public string VersaoManual { get; set; }
        public bool DanfeSimplificado { get; set; }
        public bool AtualizarArquivoServidores { get; set; }
        public bool ConexaoSegura { get; set; }
        public string HttpLibs { get; set; }
        public int QtdeCopias { get; set; }
        public bool ImprimirVolume { get; set; }
        public int InfCplMaxCol { get; set; }
        public int InfCplMaxRow { get; set; }
        public string CSRT { get; set; }
        public string IdCSRT { get; set; }
        string softwareHouse;

        public void ConfigurarSoftwareHouse(string cnpjSoftwareHouse, string token)
        {
            softwareHouse = cnpjSoftwareHouse;
        }

        public int ObterCodigoUF(string uf)
        {
            return codigosUF.TryGetValue(uf ?? "", out var codigo) ? codigo : throw new ArgumentException("UF inválida: " + uf);
        }

        string tpAmb => Ambiente == Ambiente.akProducao ? "1" : "2";

        X509Certificate2 certificado()
        {
            if (string.IsNullOrEmpty(CaminhoCertificado) || !File.Exists(caminho(CaminhoCertificado)))
                throw new InvalidOperationException("Certificado digital não encontrado: " + CaminhoCertificado);
            return new X509Certificate2(caminho(CaminhoCertificado), SenhaCertificado, X509KeyStorageFlags.Exportable);
        }

        /// <summary>Signs each infNFe of the given XML (enveloped XML-DSig, C14N, RSA-SHA1, as the NF-e manual asks).</summary>
        public string AssinarNota(string xml)
        {
            var doc = new XmlDocument { PreserveWhitespace = true };
            doc.LoadXml("<raiz>" + xml + "</raiz>");
            var cert = certificado();
            var infs = doc.GetElementsByTagName("infNFe", ns.NamespaceName).Cast<XmlElement>().ToList();
            if (!infs.Any()) throw new InvalidOperationException("Nenhuma NF-e para assinar.");
            foreach (var inf in infs)
                assina((XmlElement)inf.ParentNode, inf, cert);
            return doc.DocumentElement.InnerXml;
        }

        static void assina(XmlElement pai, XmlElement elemento, X509Certificate2 cert)
        {
            var signed = new SignedXml(pai.OwnerDocument) { SigningKey = cert.PrivateKey };
            signed.SignedInfo.CanonicalizationMethod = SignedXml.XmlDsigC14NTransformUrl;
            signed.SignedInfo.SignatureMethod = SignedXml.XmlDsigRSASHA1Url;
            var referencia = new Reference("#" + elemento.GetAttribute("Id")) { DigestMethod = SignedXml.XmlDsigSHA1Url };
            referencia.AddTransform(new XmlDsigEnvelopedSignatureTransform());
            referencia.AddTransform(new XmlDsigC14NTransform());
            signed.AddReference(referencia);
            var info = new KeyInfo();
            info.AddClause(new KeyInfoX509Data(cert));
            signed.KeyInfo = info;
            signed.ComputeSignature();
            pai.AppendChild(pai.OwnerDocument.ImportNode(signed.GetXml(), true));
        }

        /// <summary>Sends the signed NF-e to SEFAZ (synchronous batch) and returns the retEnviNFe XML.
        /// An authorised note is kept in DiretorioXmlDestinatario as "&lt;key&gt;-nfe.xml" (nfeProc).</summary>
        public string EnviarNFSincrono(string numeroLote, string xmlAssinado, bool compactado)
        {
            var lote = $"<enviNFe xmlns=\"{ns.NamespaceName}\" versao=\"4.00\"><idLote>{numeroLote}</idLote><indSinc>1</indSinc>{xmlAssinado}</enviNFe>";
            var retorno = SefazStandIn.AutorizaLote(lote, tpAmb, ObterCodigoUF(UF));
            var ret = XElement.Parse(retorno);
            var prot = ret.Element(ns + "protNFe");
            if (prot != null && (string)prot.Element(ns + "infProt").Element(ns + "cStat") == "100")
            {
                var chave = (string)prot.Element(ns + "infProt").Element(ns + "chNFe");
                var nfe = XElement.Parse("<r>" + xmlAssinado + "</r>").Elements().First(e => e.Name.LocalName == "NFe");
                var proc = new XElement(ns + "nfeProc", new XAttribute("versao", "4.00"), nfe, prot);
                salvaNoDestinatario(chave + "-nfe.xml", proc);
            }
            return retorno;
        }

        public string CancelarNFeEventoIdLote(string chaveNota, string numeroProtocolo, string justificativa, string dataHoraEvento, int sequenciaEvento, string fusoHorario, string idLote)
        {
            var detalhe = new XElement(ns + "detEvento", new XAttribute("versao", "1.00"),
                new XElement(ns + "descEvento", "Cancelamento"), new XElement(ns + "nProt", numeroProtocolo), new XElement(ns + "xJust", justificativa));
            return enviaEvento(chaveNota, "110111", sequenciaEvento, dataHoraEvento + fusoHorario, ObterCodigoUF(UF).ToString(), idLote, detalhe).ToString(SaveOptions.DisableFormatting);
        }

        public string EnviarCCe(string chaveNota, string correcao, string dataHoraEvento, string codigoOrgao, string idLote, int sequenciaEvento, string fusoHorario)
        {
            var detalhe = new XElement(ns + "detEvento", new XAttribute("versao", "1.00"),
                new XElement(ns + "descEvento", "Carta de Correcao"), new XElement(ns + "xCorrecao", correcao),
                new XElement(ns + "xCondUso", "A Carta de Correcao e disciplinada pelo paragrafo 1o-A do art. 7o do Convenio S/N, de 15 de dezembro de 1970 e pode ser utilizada para regularizacao de erro ocorrido na emissao de documento fiscal, desde que o erro nao esteja relacionado com: I - as variaveis que determinam o valor do imposto tais como: base de calculo, aliquota, diferenca de preco, quantidade, valor da operacao ou da prestacao; II - a correcao de dados cadastrais que implique mudanca do remetente ou do destinatario; III - a data de emissao ou de saida."));
            var retorno = enviaEvento(chaveNota, "110110", sequenciaEvento, dataHoraEvento + fusoHorario, codigoOrgao, idLote, detalhe);
            // The web service's answer comes inside the SOAP result element.
            XNamespace wsdl = "http://www.portalfiscal.inf.br/nfe/wsdl/NFeRecepcaoEvento4";
            return new XElement(wsdl + "nfeResultMsg", retorno).ToString(SaveOptions.DisableFormatting);
        }

        XElement enviaEvento(string chave, string tpEvento, int sequencia, string dhEvento, string cOrgao, string idLote, XElement detalhe)
        {
            var id = "ID" + tpEvento + chave + sequencia.ToString("00");
            var doc = new XmlDocument { PreserveWhitespace = true };
            var evento = new XElement(ns + "evento", new XAttribute("versao", "1.00"),
                new XElement(ns + "infEvento", new XAttribute("Id", id),
                    new XElement(ns + "cOrgao", cOrgao), new XElement(ns + "tpAmb", tpAmb), new XElement(ns + "CNPJ", CNPJ),
                    new XElement(ns + "chNFe", chave), new XElement(ns + "dhEvento", dhEvento), new XElement(ns + "tpEvento", tpEvento),
                    new XElement(ns + "nSeqEvento", sequencia), new XElement(ns + "verEvento", "1.00"), detalhe));
            doc.LoadXml(evento.ToString(SaveOptions.DisableFormatting));
            assina(doc.DocumentElement, (XmlElement)doc.DocumentElement.FirstChild, certificado());
            var lote = $"<envEvento xmlns=\"{ns.NamespaceName}\" versao=\"1.00\"><idLote>{idLote}</idLote>{doc.DocumentElement.OuterXml}</envEvento>";
            var retorno = XElement.Parse(SefazStandIn.RegistraEvento(lote, tpAmb));
            var retEvento = retorno.Element(ns + "retEvento");
            if (tpEvento == "110110" && (string)retEvento?.Element(ns + "infEvento")?.Element(ns + "cStat") == "135")
                salvaNoDestinatario(chave + "-cce.xml", new XElement(ns + "procEventoNFe", new XAttribute("versao", "1.00"), XElement.Parse(doc.DocumentElement.OuterXml), retEvento));
            return retorno;
        }

        void salvaNoDestinatario(string nome, XElement conteudo)
        {
            Directory.CreateDirectory(caminho(DiretorioXmlDestinatario));
            File.WriteAllText(caminho(DiretorioXmlDestinatario + "\\" + nome), conteudo.ToString(SaveOptions.DisableFormatting));
        }

        /// <summary>The component takes Windows paths: a backslash separates folders.</summary>
        static string caminho(string windows) => windows?.Replace('\\', Path.DirectorySeparatorChar);

        public void ExportarDanfe(string numeroLote, string xml, string impressora, int copias, string destino)
        {
            File.WriteAllBytes(caminho(destino), Danfe.Gera(xml, FraseHomologacao, FraseContingencia, false));
        }

        public void ExportarPreverDanfe(string xml, string impressora, string destino)
        {
            File.WriteAllBytes(caminho(destino), Danfe.Gera(xml, FraseHomologacao, FraseContingencia, true));
        }

        public void ExportarCCe(string xml, string destino)
        {
            File.WriteAllBytes(caminho(destino), Danfe.GeraCartaDeCorrecao(xml));
        }
    }
}
