/*
 * Holds billing totals for one purchase order and stock item. Each setter compares the incoming
 * value with the stored field, and only on a difference stores it and calls the inherited
 * RaisePropertyChanged with the matching PropertyNames entry. The gross, discount and net amounts
 * are set independently, and nothing derives one from the others.
 */
namespace DataTransfer.DTO
{
    public class FaturamentoPorOrdemDeCompraDTO : DTOBase
    {
        private int idOrdem;
        private int idItemDeEstoque;
        private decimal valorTotalBruto;
        private decimal valorTotalDosDescontos;
        private decimal valorTotalLiquido;
        /// <summary>
        /// Assigning the same id returns early, so no notification fires.
        /// </summary>
        public int IdOrdem { get { return idOrdem; } set { var self = this; if (idOrdem == value) { return; } idOrdem = value; self.RaisePropertyChanged(PropertyNames.IdOrdem); } }
        public int IdItemDeEstoque { get { return idItemDeEstoque; } set { var self = this; if (idItemDeEstoque == value) { return; } idItemDeEstoque = value; self.RaisePropertyChanged(PropertyNames.IdItemDeEstoque); } }
        /// <summary>
        /// decimal.Equals ignores scale: with 1.0 stored, assigning 1.00 counts as equal, so the
        /// field keeps 1.0 and nothing is raised.
        /// </summary>
        public decimal ValorTotalBruto { get { return valorTotalBruto; } set { var self = this; if (valorTotalBruto.Equals(value)) { return; } valorTotalBruto = value; self.RaisePropertyChanged(PropertyNames.ValorTotalBruto); } }
        public decimal ValorTotalDosDescontos { get { return valorTotalDosDescontos; } set { var self = this; if (valorTotalDosDescontos.Equals(value)) { return; } valorTotalDosDescontos = value; self.RaisePropertyChanged(PropertyNames.ValorTotalDosDescontos); } }
        public decimal ValorTotalLiquido { get { return valorTotalLiquido; } set { var self = this; if (valorTotalLiquido.Equals(value)) { return; } valorTotalLiquido = value; self.RaisePropertyChanged(PropertyNames.ValorTotalLiquido); } }

        public FaturamentoPorOrdemDeCompraDTO() { }
    }
}
