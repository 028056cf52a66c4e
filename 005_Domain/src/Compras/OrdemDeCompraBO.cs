using System;
using System.Collections.Generic;

namespace Domain.Compras
{
    /// <summary>
    /// A purchase order of a company to a supplier, with the items it orders. Supplier invoices
    /// name the order items they deliver.
    /// </summary>
    public class OrdemDeCompraBO : BasicBO
    {
        public int IdEmpresa { get; set; }
        public int IdFornecedor { get; set; }
        public DateTime Data { get; set; }
        public int Situacao { get; set; }
        public int? IdMoeda { get; set; }
        public string Observacoes { get; set; }
        public List<ItemBO> Itens { get; } = new List<ItemBO>();

        public class ItemBO : BasicBO
        {
            public int IdOrdem { get; set; }
            public int? IdItem { get; set; }
            public string Descricao { get; set; }
            public int? IdUnidadeDeMedida { get; set; }
            public decimal Quantidade { get; set; }
            public decimal ValorUnitario { get; set; }
        }
    }
}
