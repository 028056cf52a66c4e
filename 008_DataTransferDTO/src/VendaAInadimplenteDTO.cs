namespace DataTransfer.DTO
{
    /// <summary>
    /// A request to approve a sale to a client in default: the document (IdOrigem) and what the approver needs to judge it.
    /// </summary>
    public class VendaAInadimplenteDTO
    {
        public int IdOrigem { get; set; }
        public int IdEmpresa { get; set; }
        public int IdCliente { get; set; }
        public decimal Valor { get; set; }
        public string Justificativa { get; set; }
    }
}
