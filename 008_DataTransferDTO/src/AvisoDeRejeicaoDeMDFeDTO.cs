namespace DataTransfer.DTO
{
    /// <summary>
    /// SEFAZ rejected the MDF-e.
    /// </summary>
    public class AvisoDeRejeicaoDeMDFeDTO
    {
        public int IdMDFe { get; set; }
        public string Motivo { get; set; }
    }
}
