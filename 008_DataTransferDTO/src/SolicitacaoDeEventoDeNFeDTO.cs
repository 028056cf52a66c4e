namespace DataTransfer.DTO
{
    /// <summary>A request for an NF-e event (cancellation or correction letter): the note and the event's text.</summary>
    public class SolicitacaoDeEventoDeNFeDTO
    {
        public int IdNota { get; set; }
        public string Texto { get; set; }
    }
}
