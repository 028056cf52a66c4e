namespace DataTransfer.DTO
{
    /// <summary>
    /// SEFAZ rejected an event (cancellation, closure...) of an MDF-e or CT-e.
    /// </summary>
    public class AvisoDeRejeicaoDeEventoDeMDFeDTO
    {
        public int IdMDFe { get; set; }
        public string Evento { get; set; }
        public string Motivo { get; set; }
    }
}
