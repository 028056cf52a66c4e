namespace DataTransfer.DTO
{
    /// <summary>
    /// The server's transport key, with which the client seals a certificate before sending it,
    /// and the terms version the user must accept for this server's hosting.
    /// </summary>
    public class ChaveDeTransporteDTO
    {
        public string Thumbprint { get; set; }

        /// <summary>The transport certificate (public part, DER).</summary>
        public byte[] Certificado { get; set; }
        public string HospedagemDoServidor { get; set; }
        public string VersaoDoTermoDeCiencia { get; set; }
    }
}
