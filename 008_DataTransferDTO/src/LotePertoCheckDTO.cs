using System;
using System.Collections.Generic;

namespace DataTransfer.DTO
{
    /// <summary>
    /// A batch of cheques for the PertoCheck printer. It crosses the "Boletos" pipe to MitaLia
    /// inside a BrinoVel.Mensagem through BinaryFormatter, so it must stay [Serializable].
    /// </summary>
    [Serializable]
    public class LotePertoCheckDTO
    {
        public string NomeDaPortaSerial { get; set; }
        /// <summary>
        /// Bits per second as a number (9600), not the TaxasDeTransmissao text ("9.600"):
        /// it is written as it is into the port parameters "COM1:9600,N,8,1".
        /// </summary>
        public int TaxaDeTransmissaoNaPortaSerial { get; set; }
        public string Localidade { get; set; }
        public string CodigoDoBanco { get; set; }
        public List<ChequePertoCheckDTO> Cheques { get; set; }
    }
}
