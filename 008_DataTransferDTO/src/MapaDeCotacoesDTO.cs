/*
 * Holds a quotation map as suppliers and items, with each item's quotes in a list keyed by
 * supplier rather than in a grid. All three lists start empty. Id with TimeStamp identify the
 * saved map.
 */
using System;
using System.Collections.Generic;

namespace DataTransfer.DTO
{
    /// <summary>
    /// A quotation map: the suppliers asked, the items and the unit price each supplier quotes
    /// for each item.
    /// </summary>
    public class MapaDeCotacoesDTO
    {
        public int Id { get; set; }
        public int IdEmpresa { get; set; }
        public DateTime Data { get; set; }
        public string Descricao { get; set; }
        public byte[] TimeStamp { get; set; }
        public List<FornecedorDTO> Fornecedores { get; set; } = new List<FornecedorDTO>();
        public List<ItemDTO> Itens { get; set; } = new List<ItemDTO>();

        public class FornecedorDTO
        {
            public int Id { get; set; }
            public int IdMapa { get; set; }
            public int IdFornecedor { get; set; }
            public string NomeDoFornecedor { get; set; }
            /// <summary>
            /// Orders the suppliers of the map; nothing here checks that it is unique.
            /// </summary>
            public int Sequencia { get; set; }
            public string NomeDoContato { get; set; }
        }

        public class ItemDTO
        {
            public int Id { get; set; }
            /// <summary>
            /// Both the requisition and stock item keys are nullable, so an item can stand on
            /// Descricao alone.
            /// </summary>
            public int? IdItemDeRequisicao { get; set; }
            public int? IdItemDeEstoque { get; set; }
            public string Descricao { get; set; }
            public int? IdUnidadeDeMedida { get; set; }
            public decimal Quantidade { get; set; }
            public List<CotacaoDTO> Cotacoes { get; set; } = new List<CotacaoDTO>();
        }

        public class CotacaoDTO
        {
            /// <summary>
            /// Refers to a supplier by key; a supplier with no entry here has no price for the
            /// item.
            /// </summary>
            public int IdFornecedor { get; set; }
            /// <summary>
            /// Unit price only; no total is stored, so a supplier's total is this times the item's
            /// Quantidade, e.g. 3 units at 12.50 give 37.50.
            /// </summary>
            public decimal ValorUnitario { get; set; }
        }
    }
}
