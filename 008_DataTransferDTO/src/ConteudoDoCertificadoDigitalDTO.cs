namespace DataTransfer.DTO
{
    /// <summary>
    /// What the transport envelope holds, as JSON: the PFX file and its password.
    /// </summary>
    public class ConteudoDoCertificadoDigitalDTO
    {
        public byte[] Pfx { get; set; }
        public string Senha { get; set; }
    }
}
