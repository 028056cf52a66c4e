namespace DataTransfer.DTO
{
    /// <summary>
    /// SEFAZ registered a driver added to the MDF-e.
    /// </summary>
    public class AdicaoDeCondutorEmMDFeDTO
    {
        public int IdMDFe { get; set; }
        public int IdCondutor { get; set; }
        public string XmlDaAutorizacao { get; set; }
    }
}
