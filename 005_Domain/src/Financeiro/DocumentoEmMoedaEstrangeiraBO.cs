namespace Domain.Financeiro
{
    /// <summary>
    /// A document valued in a foreign currency (an "Ordem de Compra", a "Conta a Pagar"...): its
    /// value in that currency, the exchange rate and the value in local currency; a closed
    /// exchange (CambioFechado) keeps its rate.
    /// </summary>
    public class DocumentoEmMoedaEstrangeiraBO : BasicBO
    {
        public string TipoDeDocumento { get; set; }
        public int IdDocumento { get; set; }
        public int IdMoeda { get; set; }
        public decimal ValorEmMoedaEstrangeira { get; set; }
        public decimal TaxaDeCambio { get; set; }
        public decimal ValorEmMoedaCorrente { get; set; }
        public bool CambioFechado { get; set; }
    }
}
