using System.Collections.Generic;

namespace DataTransfer.DTO
{
    /// <summary>
    /// Unit prices of the inputs (stock items) of an accounting account for the agricultural
    /// year and season of a budget version. Reading, every item of the account comes with its
    /// price or zero; saving, a zero price removes the stored one.
    /// </summary>
    public class PrecosParaOrcamentoDTO
    {
        public int IdContaContabil { get; set; }
        public int IdVersaoDeOrcamento { get; set; }
        public List<ItemDTO> Itens { get; set; }

        public class ItemDTO
        {
            public int IdItem { get; set; }
            public string Nome { get; set; }
            public decimal Preco { get; set; }
        }
    }
}
