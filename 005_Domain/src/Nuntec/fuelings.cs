using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Domain.Nuntec
{
    /// <summary>
    /// The answer of the Nuntec server to GET fuelings.xml: the fill-ups made at its pumps, each
    /// with the vehicle's fleet code, the tank (reservoir) and product names, the meter pointing
    /// (Amount, in litres) and the times it started and was recorded. An empty answer is
    /// &lt;nil-classes/&gt;. Element names as the server writes them (created-at, ...).
    /// </summary>
    [XmlRoot("fuelings")]
    public class fuelings
    {
        [XmlElement("fueling")]
        public List<fueling> Itens { get; set; }

        public class fueling
        {
            [XmlElement("id")]
            public int Id { get; set; }

            [XmlElement("created-at")]
            public DateTime CreatedAt { get; set; }

            [XmlElement("start-at")]
            public DateTime StartAt { get; set; }

            [XmlElement("vehicle-code")]
            public string VehicleCode { get; set; }

            [XmlElement("reservoir-name")]
            public string ReservoirName { get; set; }

            [XmlElement("product-name")]
            public string ProductName { get; set; }

            [XmlElement("pointing")]
            public pointing Pointing { get; set; }
        }

        public class pointing
        {
            [XmlElement("amount")]
            public decimal Amount { get; set; }
        }
    }
}
