/*
 * Carries a purchase requisition, with an int Id, a Guid Uid and a TimeStamp byte array, together
 * with its item lines. Itens starts as an empty list rather than null.
 */
using System;
using System.Collections.Generic;

namespace DataTransfer.DTO
{
    /// <summary>
    /// A purchase requisition as the screen edits it, and as each of its versions keeps it.
    /// </summary>
    public class RequisicaoDeCompraDTO
    {
        public int Id { get; set; }
        public Guid Uid { get; set; }
        public int IdEmpresa { get; set; }
        public DateTime Data { get; set; }
        /// <summary>
        /// IdUsuario is nullable, so a requisition may have no user.
        /// </summary>
        public int? IdUsuario { get; set; }
        public string Prioridade { get; set; }
        public string Observacoes { get; set; }
        public string SituacaoDaRequisicao { get; set; }
        public bool IsCompraEncerrada { get; set; }
        public int NumeroDaVersao { get; set; }
        public byte[] TimeStamp { get; set; }
        public List<ItemDTO> Itens { get; set; } = new List<ItemDTO>();

        public class ItemDTO
        {
            public int Id { get; set; }
            /// <summary>
            /// Both the stock item id and the unit id are nullable, so an item may be given only by
            /// its Descricao.
            /// </summary>
            public int? IdItemDeEstoque { get; set; }
            public string Descricao { get; set; }
            public int? IdUnidadeDeMedida { get; set; }
            public decimal Quantidade { get; set; }
        }
    }
}
