using System;
using System.Collections.Generic;

namespace DataTransfer.DTO
{
    /// <summary>
    /// A purchase order as the screen edits it (IdOrdem 0: a new one); each item may come from
    /// purchase requisition items (Origens). Aprovar asks for the order to be approved as saved.
    /// </summary>
    public class OrdemDeCompraDTO
    {
        public int IdOrdem { get; set; }
        public int IdEmpresa { get; set; }
        public int IdFornecedor { get; set; }
        public DateTime Data { get; set; }
        public string TipoDeOrdem { get; set; }
        public int? IdMoeda { get; set; }
        public string Observacoes { get; set; }
        public bool Aprovar { get; set; }
        public int Situacao { get; set; }
        public decimal ValorLiquido { get; set; }
        public byte[] TimeStamp { get; set; }
        public List<ItemDTO> Itens { get; set; } = new List<ItemDTO>();

        public class ItemDTO
        {
            public int Id { get; set; }
            public int? IdItem { get; set; }
            public string Descricao { get; set; }
            public int? IdUnidadeDeMedida { get; set; }
            public decimal Quantidade { get; set; }
            public decimal ValorUnitario { get; set; }
            public decimal QuantidadeEntregue { get; set; }
            public List<OrigemDTO> Origens { get; set; } = new List<OrigemDTO>();
        }

        public class OrigemDTO
        {
            public int IdItemDeRequisicao { get; set; }
            public decimal QuantidadeRequisitada { get; set; }
        }
    }
}
