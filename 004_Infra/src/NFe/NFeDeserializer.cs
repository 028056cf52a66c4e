using System.IO;
using System.Linq;
using System.Xml.Linq;
using System.Xml.Serialization;
using nfe400;

namespace Infra.NFe
{
    /// <summary>
    /// Reads an NF-e XML file (the signed NFe or its authorised nfeProc): answers the note's
    /// information (TNFeInfNFe). Any other document (an event, for example) is answered as its
    /// root element.
    /// </summary>
    public class NFeDeserializer
    {
        private static readonly XNamespace nfe = "http://www.portalfiscal.inf.br/nfe";
        private static readonly XmlSerializer serializador = new XmlSerializer(typeof(TNFeInfNFe));

        public object Deserialize(Stream xml)
        {
            XDocument documento = XDocument.Load(xml);
            XElement infNFe = documento.Descendants(nfe + "infNFe").FirstOrDefault();
            if (infNFe == null)
            {
                return documento.Root;
            }
            using (var leitor = infNFe.CreateReader())
            {
                return serializador.Deserialize(leitor);
            }
        }
    }
}
