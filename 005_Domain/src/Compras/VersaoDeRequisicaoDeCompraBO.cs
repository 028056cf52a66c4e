using System;

namespace Domain.Compras
{
    /// <summary>
    /// A numbered version of a purchase requisition: the requisition as saved, as JSON.
    /// </summary>
    public class VersaoDeRequisicaoDeCompraBO : BasicBO
    {
        public int IdRequisicao { get; set; }
        public int NumeroDaVersao { get; set; }
        public DateTime DataEHora { get; set; }
        public string Dados { get; set; }
    }
}
