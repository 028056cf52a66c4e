/*
 * XmlSerializer classes map the two answer documents, and elements that have no property here are
 * skipped while reading. GRNFe.Services gives each document a static Deserialize that reads one
 * whole XML string. ProtocoloNFe is a plain holder for an event answer's status, reason and
 * protocol number.
 */
using System.IO;
using System.Xml.Serialization;

// SEFAZ's answers as NFeService reads them (NF-e 4.00 layouts retEnviNFe and retEnvEvento), only the
// fields the code reads.
namespace Infra.NFe.Types.RetEnviNFe
{
    /// <summary>
    /// The XML root must be retEnviNFe in the NF-e namespace, or XmlSerializer throws
    /// InvalidOperationException.
    /// </summary>
    [XmlRoot("retEnviNFe", Namespace = "http://www.portalfiscal.inf.br/nfe")]
    public class TRetEnviNFe
    {
        public string tpAmb { get; set; }
        public string cStat { get; set; }
        public string xMotivo { get; set; }
        public string cUF { get; set; }
        public string dhRecbto { get; set; }

        /// <summary>The note's protocol (synchronous batch) or the receipt (asynchronous).</summary>
        [XmlElement("protNFe", typeof(TProtNFe))]
        [XmlElement("infRec", typeof(TRetEnviNFeInfRec))]
        public object Item { get; set; }
    }

    /// <summary>
    /// Item holds this type when the answer carries infRec instead of protNFe, so callers must test
    /// Item's type before casting it.
    /// </summary>
    public class TRetEnviNFeInfRec
    {
        public string nRec { get; set; }
    }

    public class TProtNFe
    {
        /// <summary>
        /// The result for the single note, with its own cStat and xMotivo, separate from the
        /// batch-level cStat on TRetEnviNFe.
        /// </summary>
        public TProtNFeInfProt infProt { get; set; }
    }

    public class TProtNFeInfProt
    {
        public string tpAmb { get; set; }
        public string chNFe { get; set; }
        public string dhRecbto { get; set; }
        public string nProt { get; set; }
        public string cStat { get; set; }
        public string xMotivo { get; set; }
    }
}

namespace Infra.NFe.EventoGenerico.retEnvEvento
{
    [XmlRoot("retEnvEvento", Namespace = "http://www.portalfiscal.inf.br/nfe")]
    public class TRetEnvEvento
    {
        public string idLote { get; set; }
        public string tpAmb { get; set; }
        public string cStat { get; set; }
        public string xMotivo { get; set; }

        /// <summary>
        /// There is no wrapper element: each retEvento child becomes one array entry, in document
        /// order.
        /// </summary>
        [XmlElement("retEvento")]
        public TRetEvento[] retEvento { get; set; }
    }

    public class TRetEvento
    {
        public TRetEventoInfEvento infEvento { get; set; }
    }

    public class TRetEventoInfEvento
    {
        public string cStat { get; set; }
        public string xMotivo { get; set; }
        public string chNFe { get; set; }
        public string tpEvento { get; set; }
        public string nSeqEvento { get; set; }
        public string dhRegEvento { get; set; }
        public string nProt { get; set; }
    }
}

namespace GRNFe.Services
{
    public static class RetEnviNFeDeserializer
    {
        public static Infra.NFe.Types.RetEnviNFe.TRetEnviNFe Deserialize(string xml)
        {
            // Builds a new XmlSerializer on every call. The string must hold a complete retEnviNFe
            // document, and a different root fails with InvalidOperationException.
            return (Infra.NFe.Types.RetEnviNFe.TRetEnviNFe)new XmlSerializer(typeof(Infra.NFe.Types.RetEnviNFe.TRetEnviNFe)).Deserialize(new StringReader(xml));
        }
    }

    public static class RetEnvEventoDeserializer
    {
        public static Infra.NFe.EventoGenerico.retEnvEvento.TRetEnvEvento Deserialize(string xml)
        {
            // Same pattern for retEnvEvento: a new serializer reads the whole string, and a
            // mismatched root throws.
            return (Infra.NFe.EventoGenerico.retEnvEvento.TRetEnvEvento)new XmlSerializer(typeof(Infra.NFe.EventoGenerico.retEnvEvento.TRetEnvEvento)).Deserialize(new StringReader(xml));
        }
    }
}

namespace GRNFe.Conector
{
    /// <summary>Status, reason and protocol number of an event's answer.</summary>
    public class ProtocoloNFe
    {
        public string CodigoSituacao { get; set; }
        public string Motivo { get; set; }
        public string NumeroProtocolo { get; set; }
    }
}
