using System;
using System.Collections.Generic;

namespace DataTransfer.DTO
{
    /// <summary>
    /// Technical sheet of a packed product: the product, the net weight of a box and the
    /// packaging items one box takes.
    /// </summary>
    public class FichaTecnicaPackingDTO
    {
        public int Id { get; set; }
        public Byte[] TimeStamp { get; set; }
        public string Descricao { get; set; }
        public int IdProduto { get; set; }
        public string NomeDoProduto { get; set; }
        public decimal PesoLiquido { get; set; }
        public List<ItemDTO> Itens { get; set; } = new List<ItemDTO>();

        public class ItemDTO
        {
            public int Id { get; set; }
            public int IdItemDeEstoque { get; set; }
            public string NomeDoItemDeEstoque { get; set; }
            public decimal Quantidade { get; set; }
        }
    }
}
