// Stand-in for ACBrLib's NFSe library (ACBrLib.NFSe.ACBrNFSe over the native ACBrNFSe library),
// with only the members DanfseNacionalService calls: it loads NFS-e XMLs and prints their DANFSe
// as a plain PDF rendering of the document (the municipality's name, then every filled field of
// each NFS-e under its group, one line each). The configuration is kept; the logo and the print
// dialogs of the real library are not drawn. The PDF is written by the NF-e stand-in's writer.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace ACBrLib.Core.NFSe
{
    /// <summary>Municipalities by IBGE code; any code parses, named or not.</summary>
    public enum CodigoMunicipio
    {
        Nenhum = 0,
    }

    public enum LayoutNFSe
    {
        lnProvedor,
        lnNenhum,
        lnPadraoNacional,
    }
}

namespace ACBrLib.NFSe
{
    using ACBrLib.Core.NFSe;

    public class ACBrNFSe
    {
        readonly List<XElement> notas = new List<XElement>();
        bool finalizada;

        public ConfiguracaoNFSe Config { get; } = new ConfiguracaoNFSe();

        /// <summary>The configuration file ("[Memory]" keeps it in memory) and its key.</summary>
        public ACBrNFSe(string eArqConfig, string eChaveCrypt)
        {
        }

        public void LimparLista()
        {
            verifica();
            notas.Clear();
        }

        /// <summary>Loads an NFS-e from its XML text or from the file it names.</summary>
        public void CarregarXML(string eArquivoOuXml)
        {
            verifica();
            var texto = eArquivoOuXml.TrimStart().StartsWith("<") ? eArquivoOuXml : File.ReadAllText(eArquivoOuXml);
            var raiz = XElement.Parse(texto);
            var nfses = raiz.DescendantsAndSelf().Where(e => e.Name.LocalName == "infNFSe" || e.Name.LocalName == "infDPS").ToList();
            if (!nfses.Any()) throw new InvalidOperationException("XML sem NFS-e.");
            notas.Add(nfses.FirstOrDefault(e => e.Name.LocalName == "infNFSe") ?? nfses[0]);
        }

        public void ImprimirPDF(Stream aStream)
        {
            verifica();
            if (!notas.Any()) throw new InvalidOperationException("Nenhuma NFS-e carregada.");
            var linhas = new List<string>();
            foreach (var nota in notas)
            {
                linhas.Add("DANFSe - Documento Auxiliar da NFS-e");
                linhas.Add("Municipio: " + Config.DANFSe.Prefeitura + " (" + (int)Config.CodigoMunicipio + ")");
                linhas.Add("Id: " + (string)nota.Attribute("Id"));
                escreve(nota, "", linhas);
                linhas.Add("");
            }
            var pdf = NFeX.Pdf.Gera(linhas);
            aStream.Write(pdf, 0, pdf.Length);
        }

        static void escreve(XElement elemento, string recuo, List<string> linhas)
        {
            foreach (var filho in elemento.Elements())
            {
                if (filho.HasElements)
                {
                    linhas.Add(recuo + filho.Name.LocalName + ":");
                    escreve(filho, recuo + "  ", linhas);
                }
                else if (!string.IsNullOrWhiteSpace(filho.Value))
                {
                    // A line break in a field (xDescServ, xInfComp) starts a new line.
                    foreach (var parte in filho.Value.Replace("\r\n", "\n").Replace('\r', '\n').Split('\n'))
                        linhas.Add(recuo + filho.Name.LocalName + ": " + parte);
                }
            }
        }

        public void Finalizar()
        {
            finalizada = true;
        }

        void verifica()
        {
            if (finalizada) throw new ObjectDisposedException(nameof(ACBrNFSe));
        }

        public class ConfiguracaoNFSe
        {
            public CodigoMunicipio CodigoMunicipio { get; set; }
            public LayoutNFSe LayoutNFSe { get; set; }
            public ConfiguracaoDANFSe DANFSe { get; } = new ConfiguracaoDANFSe();
        }

        public class ConfiguracaoDANFSe
        {
            public string LogoNFSe { get; set; }
            public string Prefeitura { get; set; }
            public bool MostraStatus { get; set; }
            public bool MostraPreview { get; set; }
            public bool MostraSetup { get; set; }
        }
    }
}
