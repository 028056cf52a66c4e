namespace DataTransfer.DTO
{
    /// <summary>
    /// A company a certificate is (or may be) linked to; IsPermitida tells whether the user has
    /// access to it.
    /// </summary>
    public class EmpresaDoCertificadoDigitalDTO
    {
        public int Id { get; set; }
        public string Nome { get; set; }
        public string CnpjCpf { get; set; }
        public bool IsPermitida { get; set; }
    }
}
