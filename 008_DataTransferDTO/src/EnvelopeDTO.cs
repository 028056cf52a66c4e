using System;

namespace DataTransfer.DTO
{
    /// <summary>
    /// Binary content sent by the client as Base64 text (for example a zip of XML files).
    /// </summary>
    public class EnvelopeDTO
    {
        public string Dados { get; set; }

        public byte[] DadosAsByteArray => Convert.FromBase64String(Dados ?? string.Empty);
    }
}
