/*
 * These are the classes for XmlSerializer that NFeDeserializer points at the infNFe element it
 * finds. Every type sits in the NF-e namespace so that the element names match the document.
 * Values stay as text, except tpNF and the choice enums.
 */
using System.Xml.Serialization;

// The information of an NF-e (NF-e 4.00 layout, element infNFe), only the fields the code reads.
namespace nfe400
{
    /// <summary>
    /// XmlRoot lets infNFe be read as the root, as it is through the reader NFeDeserializer opens
    /// on that element.
    /// </summary>
    [XmlRoot("infNFe", Namespace = "http://www.portalfiscal.inf.br/nfe")]
    [XmlType(Namespace = "http://www.portalfiscal.inf.br/nfe")]
    public class TNFeInfNFe
    {
        /// <summary>"NFe" followed by the access key.</summary>
        [XmlAttribute]
        public string Id { get; set; }

        public TNFeInfNFeIde ide { get; set; }
        public TNFeInfNFeEmit emit { get; set; }
        public TNFeInfNFeDest dest { get; set; }
        public TNFeInfNFeTotal total { get; set; }
    }

    [XmlType(Namespace = "http://www.portalfiscal.inf.br/nfe")]
    public class TNFeInfNFeIde
    {
        public string natOp { get; set; }
        public string serie { get; set; }
        public string nNF { get; set; }
        public string dhEmi { get; set; }
        /// <summary>
        /// Read through the enum: a value other than 0 or 1 makes deserialization fail.
        /// </summary>
        public TNFeInfNFeIdeTpNF tpNF { get; set; }
    }

    /// <summary>0: entrada; 1: saída.</summary>
    [XmlType(Namespace = "http://www.portalfiscal.inf.br/nfe")]
    public enum TNFeInfNFeIdeTpNF
    {
        /// <summary>
        /// Item0 is the default value, so a missing tpNF reads as entrada.
        /// </summary>
        [XmlEnum("0")] Item0 = 0,
        [XmlEnum("1")] Item1 = 1
    }

    [XmlType(Namespace = "http://www.portalfiscal.inf.br/nfe")]
    public class TNFeInfNFeEmit
    {
        /// <summary>The issuer's CNPJ or CPF, as ItemElementName says.</summary>
        [XmlElement("CNPJ", typeof(string))]
        [XmlElement("CPF", typeof(string))]
        [XmlChoiceIdentifier(nameof(ItemElementName))]
        public string Item { get; set; }

        /// <summary>
        /// Filled by XmlSerializer with the element name it matched for Item, and not itself
        /// present in the XML.
        /// </summary>
        [XmlIgnore]
        public ItemChoiceType2 ItemElementName { get; set; }

        public string xNome { get; set; }
        public string IE { get; set; }
    }

    /// <summary>
    /// The member names must equal the element names listed on Item. IncludeInSchema = false keeps
    /// this helper out of generated schemas.
    /// </summary>
    [XmlType(Namespace = "http://www.portalfiscal.inf.br/nfe", IncludeInSchema = false)]
    public enum ItemChoiceType2
    {
        CNPJ,
        CPF
    }

    [XmlType(Namespace = "http://www.portalfiscal.inf.br/nfe")]
    public class TNFeInfNFeDest
    {
        /// <summary>The recipient's CNPJ, CPF or foreign id.</summary>
        [XmlElement("CNPJ", typeof(string))]
        [XmlElement("CPF", typeof(string))]
        [XmlElement("idEstrangeiro", typeof(string))]
        [XmlChoiceIdentifier(nameof(ItemElementName))]
        public string Item { get; set; }

        /// <summary>
        /// Tells which of the three elements Item came from, since CNPJ and CPF are both plain
        /// digit strings.
        /// </summary>
        [XmlIgnore]
        public ItemChoiceType3 ItemElementName { get; set; }

        public string IE { get; set; }
    }

    [XmlType(Namespace = "http://www.portalfiscal.inf.br/nfe", IncludeInSchema = false)]
    public enum ItemChoiceType3
    {
        CNPJ,
        CPF,
        idEstrangeiro
    }

    [XmlType(Namespace = "http://www.portalfiscal.inf.br/nfe")]
    public class TNFeInfNFeTotal
    {
        public TNFeInfNFeTotalICMSTot ICMSTot { get; set; }
    }

    [XmlType(Namespace = "http://www.portalfiscal.inf.br/nfe")]
    public class TNFeInfNFeTotalICMSTot
    {
        /// <summary>
        /// The note's total value, kept as the text found in the XML.
        /// </summary>
        public string vNF { get; set; }
    }
}
