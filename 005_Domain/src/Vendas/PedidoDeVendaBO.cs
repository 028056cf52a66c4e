namespace Domain.Vendas
{
    /// <summary>
    /// A sales order; an invoice that bills it (nota fiscal fatura) spreads the difference between
    /// the order's total and its own net value over its installments.
    /// </summary>
    public class PedidoDeVendaBO : BasicBO
    {
        public int IdEmpresa { get; set; }
        public string Numero { get; set; }
        public decimal ValorTotal { get; set; }
    }
}
