namespace DataTransfer.DTO.ContabilidadeGerencial
{
    /// <summary>
    /// A retention of the fatura a receivable belongs to (the whole fatura's value), with the
    /// account it is posted to; a receipt takes its share of it.
    /// </summary>
    public class RetencaoEmRecebimentoDeTituloDTO
    {
        public int IdContaContabil { get; set; }

        public string NomeDoDesconto { get; set; }

        public decimal ValorDaRetencao { get; set; }
    }
}
