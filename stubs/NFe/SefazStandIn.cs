// Stand-in for SEFAZ's NF-e authorisation (NFeAutorizacao4, synchronous) and event reception
// (NFeRecepcaoEvento4) web services, which the TecnoSpeed component reaches. It answers from the
// document it receives: a batch that does not parse is refused (225); a note is authorised (100,
// with a protocol number) unless its signature does not check against its own certificate (297),
// its environment (252) or state (226) is not the receiving one, its Id is not the key its fields
// give (502), its issue time is ahead of the reception (703), its products total is not the sum of
// its items (564), the certificate's CNPJ base differs from the issuer's (213), or it was authorised
// before (204). Events (110111 cancellation, 110110 correction letter) are registered (135) on an
// authorised note, when signed, with the right protocol (222), a justification/correction of the
// allowed size (225), not on a cancelled note (218) and not twice (573). Authorised notes and their
// events are kept, one file per key, in the folder named by the environment variable SEFAZ_STANDIN
// (default: a "SefazStandIn" folder in the temporary directory).
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography.Xml;
using System.Xml;
using System.Xml.Linq;
using NFeDataSetX;

namespace NFeX
{
    public static class SefazStandIn
    {
        static readonly XNamespace ns = spdNFeDataSetX.Ns;
        static readonly object trava = new object();

        static string pasta(string tpAmb)
        {
            var raiz = Environment.GetEnvironmentVariable("SEFAZ_STANDIN");
            var caminho = Path.Combine(string.IsNullOrEmpty(raiz) ? Path.Combine(Path.GetTempPath(), "SefazStandIn") : raiz, tpAmb);
            Directory.CreateDirectory(caminho);
            return caminho;
        }

        static string agora => DateTimeOffset.Now.ToString("yyyy-MM-dd'T'HH:mm:sszzz");

        public static string AutorizaLote(string enviNFe, string tpAmbDoServico, int cUFDoServico)
        {
            XElement lote;
            try { lote = XElement.Parse(enviNFe); }
            catch (XmlException) { return retorno(tpAmbDoServico, cUFDoServico, "225", "Rejeição: Falha no Schema XML do lote de NFe", null); }
            var nfe = lote.Element(ns + "NFe");
            // Only the presence of NFe and infNFe is checked here, while SEFAZ validates the whole
            // batch against the XML schema before any other rule, so a malformed note that SEFAZ
            // refuses with 225 can go on to later checks here.
            if (nfe == null || nfe.Element(ns + "infNFe") == null)
                return retorno(tpAmbDoServico, cUFDoServico, "225", "Rejeição: Falha no Schema XML do lote de NFe", null);

            var inf = nfe.Element(ns + "infNFe");
            var chave = ((string)inf.Attribute("Id") ?? "").Replace("NFe", "");
            lock (trava)
            {
                var (cStat, xMotivo) = avalia(nfe, tpAmbDoServico, cUFDoServico, chave);
                string nProt = null;
                if (cStat == "100")
                {
                    nProt = "1" + cUFDoServico.ToString("00") + DateTime.Now.ToString("yy") + DateTime.UtcNow.Ticks.ToString().Substring(8).PadLeft(10, '0').Substring(0, 10);
                    new XElement("nota", new XAttribute("chave", chave), new XAttribute("nProt", nProt), nfe)
                        .Save(Path.Combine(pasta(tpAmbDoServico), chave + ".xml"));
                }
                var infProt = new XElement(ns + "infProt", new XElement(ns + "tpAmb", tpAmbDoServico), new XElement(ns + "verAplic", "SEFAZ-STANDIN"),
                    new XElement(ns + "chNFe", chave), new XElement(ns + "dhRecbto", agora),
                    nProt == null ? null : new XElement(ns + "nProt", nProt),
                    new XElement(ns + "cStat", cStat), new XElement(ns + "xMotivo", xMotivo));
                return retorno(tpAmbDoServico, cUFDoServico, "104", "Lote processado", new XElement(ns + "protNFe", new XAttribute("versao", "4.00"), infProt));
            }
        }

        static (string, string) avalia(XElement nfe, string tpAmbDoServico, int cUFDoServico, string chave)
        {
            var inf = nfe.Element(ns + "infNFe");
            var ide = inf.Element(ns + "ide");
            if (!assinaturaConfere(nfe, out var certificado))
                return ("297", "Rejeição: Assinatura difere do calculado");
            if ((string)ide?.Element(ns + "tpAmb") != tpAmbDoServico)
                return ("252", "Rejeição: Ambiente informado diverge do Ambiente de recebimento");
            if ((string)ide.Element(ns + "cUF") != cUFDoServico.ToString())
                return ("226", "Rejeição: Código da UF do Emitente diverge da UF autorizadora");
            string chaveDosCampos;
            try { chaveDosCampos = ChaveDeAcesso.Calcula(inf); }
            catch (InvalidOperationException) { chaveDosCampos = null; }
            if (chaveDosCampos != chave || (string)ide.Element(ns + "cDV") != chave.Substring(43))
                return ("502", "Rejeição: Erro na Chave de Acesso - Campo Id não corresponde à concatenação dos campos correspondentes");
            if (DateTimeOffset.Parse((string)ide.Element(ns + "dhEmi")) > DateTimeOffset.Now.AddMinutes(5))
                return ("703", "Rejeição: Data-Hora de Emissão posterior ao horário de recebimento");
            var somaDosItens = inf.Elements(ns + "det").Sum(d => decimal.Parse((string)d.Element(ns + "prod")?.Element(ns + "vProd") ?? "0", System.Globalization.CultureInfo.InvariantCulture));
            var vProd = (string)inf.Element(ns + "total")?.Element(ns + "ICMSTot")?.Element(ns + "vProd");
            if (!inf.Elements(ns + "det").Any() || vProd == null || decimal.Parse(vProd, System.Globalization.CultureInfo.InvariantCulture) != somaDosItens)
                return ("564", "Rejeição: Total do Produto / Serviço difere do somatório dos itens");
            var cnpj = (string)inf.Element(ns + "emit").Element(ns + "CNPJ");
            var cnpjDoCertificado = new string(certificado.GetNameInfo(X509NameType.SimpleName, false).SkipWhile(c => c != ':').Skip(1).ToArray());
            if (cnpj != null && cnpjDoCertificado.Length == 14 && cnpjDoCertificado.Substring(0, 8) != cnpj.PadLeft(14, '0').Substring(0, 8))
                return ("213", "Rejeição: CNPJ-Base do Emitente difere do CNPJ-Base do Certificado Digital");
            if (File.Exists(Path.Combine(pasta(tpAmbDoServico), chave + ".xml")))
                return ("204", "Rejeição: Duplicidade de NF-e");
            return ("100", "Autorizado o uso da NF-e");
        }

        static bool assinaturaConfere(XElement assinado, out X509Certificate2 certificado)
        {
            certificado = null;
            var doc = new XmlDocument { PreserveWhitespace = true };
            doc.LoadXml(assinado.ToString(SaveOptions.DisableFormatting));
            var assinatura = doc.GetElementsByTagName("Signature", SignedXml.XmlDsigNamespaceUrl).Cast<XmlElement>().FirstOrDefault();
            if (assinatura == null) return false;
            var signed = new SignedXml(doc);
            signed.LoadXml(assinatura);
            certificado = signed.KeyInfo.OfType<KeyInfoX509Data>().SelectMany(d => d.Certificates.Cast<X509Certificate2>()).FirstOrDefault();
            var referencia = signed.SignedInfo.References.Cast<Reference>().FirstOrDefault()?.Uri;
            var assinadoId = (string)assinado.Elements().First().Attribute("Id");
            // CheckSignature with verifySignatureOnly set to true checks only the signature value
            // against the embedded certificate, not its validity dates, chain or revocation,
            // whereas SEFAZ rejects an expired, revoked or untrusted certificate.
            return certificado != null && referencia == "#" + assinadoId && signed.CheckSignature(certificado, true);
        }

        static string retorno(string tpAmb, int cUF, string cStat, string xMotivo, XElement protNFe)
        {
            return new XElement(ns + "retEnviNFe", new XAttribute("versao", "4.00"), new XElement(ns + "tpAmb", tpAmb),
                new XElement(ns + "verAplic", "SEFAZ-STANDIN"), new XElement(ns + "cStat", cStat), new XElement(ns + "xMotivo", xMotivo),
                new XElement(ns + "cUF", cUF), new XElement(ns + "dhRecbto", agora), protNFe).ToString(SaveOptions.DisableFormatting);
        }

        public static string RegistraEvento(string envEvento, string tpAmbDoServico)
        {
            var lote = XElement.Parse(envEvento);
            var evento = lote.Element(ns + "evento");
            var inf = evento.Element(ns + "infEvento");
            var chave = (string)inf.Element(ns + "chNFe");
            var tpEvento = (string)inf.Element(ns + "tpEvento");
            var det = inf.Element(ns + "detEvento");
            lock (trava)
            {
                var arquivo = Path.Combine(pasta(tpAmbDoServico), chave + ".xml");
                var nota = File.Exists(arquivo) ? XElement.Load(arquivo) : null;
                string cStat, xMotivo, nProt = null;
                var texto = (string)det.Element(ns + (tpEvento == "110111" ? "xJust" : "xCorrecao")) ?? "";
                // A cancellation is accepted here at any time after authorisation, whereas SEFAZ
                // refuses one sent after the cancellation period it allows has passed.
                if (!assinaturaConfere(evento, out _)) { cStat = "297"; xMotivo = "Rejeição: Assinatura difere do calculado"; }
                else if ((string)inf.Element(ns + "tpAmb") != tpAmbDoServico) { cStat = "252"; xMotivo = "Rejeição: Ambiente informado diverge do Ambiente de recebimento"; }
                else if (nota == null) { cStat = "217"; xMotivo = "Rejeição: NF-e não consta na base de dados da SEFAZ"; }
                else if (nota.Elements("evento").Any(e => (string)e.Attribute("tpEvento") == "110111")) { cStat = tpEvento == "110111" ? "573" : "218"; xMotivo = tpEvento == "110111" ? "Rejeição: Duplicidade de evento" : "Rejeição: NF-e já está cancelada na base de dados da SEFAZ"; }
                else if (nota.Elements("evento").Any(e => (string)e.Attribute("tpEvento") == tpEvento && (string)e.Attribute("nSeqEvento") == (string)inf.Element(ns + "nSeqEvento"))) { cStat = "573"; xMotivo = "Rejeição: Duplicidade de evento"; }
                else if (tpEvento == "110111" && (string)det.Element(ns + "nProt") != (string)nota.Attribute("nProt")) { cStat = "222"; xMotivo = "Rejeição: Protocolo de Autorização de Uso difere do cadastrado"; }
                else if (texto.Length < 15 || texto.Length > (tpEvento == "110111" ? 255 : 1000)) { cStat = "225"; xMotivo = "Rejeição: Falha no Schema XML do evento"; }
                else
                {
                    cStat = "135"; xMotivo = "Evento registrado e vinculado a NF-e";
                    nProt = "1" + (string)inf.Element(ns + "cOrgao") + DateTime.Now.ToString("yy") + DateTime.UtcNow.Ticks.ToString().Substring(8).PadLeft(10, '0').Substring(0, 10);
                    nota.Add(new XElement("evento", new XAttribute("tpEvento", tpEvento), new XAttribute("nSeqEvento", (string)inf.Element(ns + "nSeqEvento")), new XAttribute("nProt", nProt)));
                    nota.Save(arquivo);
                }
                var retEvento = new XElement(ns + "retEvento", new XAttribute("versao", "1.00"),
                    new XElement(ns + "infEvento", new XElement(ns + "tpAmb", tpAmbDoServico), new XElement(ns + "verAplic", "SEFAZ-STANDIN"),
                        new XElement(ns + "cOrgao", (string)inf.Element(ns + "cOrgao")), new XElement(ns + "cStat", cStat), new XElement(ns + "xMotivo", xMotivo),
                        new XElement(ns + "chNFe", chave), new XElement(ns + "tpEvento", tpEvento), new XElement(ns + "nSeqEvento", (string)inf.Element(ns + "nSeqEvento")),
                        new XElement(ns + "dhRegEvento", agora), nProt == null ? null : new XElement(ns + "nProt", nProt)));
                return new XElement(ns + "retEnvEvento", new XAttribute("versao", "1.00"), new XElement(ns + "idLote", (string)lote.Element(ns + "idLote")),
                    new XElement(ns + "tpAmb", tpAmbDoServico), new XElement(ns + "verAplic", "SEFAZ-STANDIN"), new XElement(ns + "cOrgao", (string)inf.Element(ns + "cOrgao")),
                    new XElement(ns + "cStat", "128"), new XElement(ns + "xMotivo", "Lote de Evento Processado"), retEvento).ToString(SaveOptions.DisableFormatting);
            }
        }
    }
}
