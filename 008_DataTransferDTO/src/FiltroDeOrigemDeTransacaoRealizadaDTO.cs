namespace DataTransfer.DTO
{
    /// <summary>
    /// One record whose audit trail is asked for: the screen (Tela) it is audited under and its Id.
    /// </summary>
    public class FiltroDeOrigemDeTransacaoRealizadaDTO
    {
        public string Tela { get; set; }
        public int IdOrigem { get; set; }
    }
}
