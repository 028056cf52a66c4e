using System;
using System.Collections.Generic;

namespace DataTransfer.DTO
{
    /// <summary>
    /// Where one lot of an ingredient went: the feed batches that consumed it, in production
    /// order, with the totals of the lot.
    /// </summary>
    public class ConsumoDeLoteDeIngredientesDeRacoesDTO
    {
        public List<Item> Itens { get; set; } = new List<Item>();

        public decimal QuantidadeTotalUtilizada { get; set; }

        public decimal QuantidadeTotalProduzida { get; set; }

        /// <summary>
        /// Works out, for each batch, the share of the ingredient in the feed produced (kg of
        /// ingredient per kg of feed) and the lot's totals. A batch without a produced quantity,
        /// or with zero, has no share and adds nothing to the produced total.
        /// </summary>
        public void Normaliza()
        {
            QuantidadeTotalUtilizada = 0m;
            QuantidadeTotalProduzida = 0m;
            foreach (Item item in Itens)
            {
                bool produziu = item.QuantidadeProduzida.HasValue && item.QuantidadeProduzida.Value != 0m;
                item.ParticipacaoNoProduto = produziu ? item.QuantidadeDeIngredienteUtilizada / item.QuantidadeProduzida.Value : (decimal?)null;
                QuantidadeTotalUtilizada += item.QuantidadeDeIngredienteUtilizada;
                QuantidadeTotalProduzida += produziu ? item.QuantidadeProduzida.Value : 0m;
            }
        }

        public class Item
        {
            public DateTime DataDeProducao { get; set; }
            public int? NumeroDaBatelada { get; set; }
            public int? IdProduto { get; set; }
            public string NomeDoProduto { get; set; }
            public int? IdPedido { get; set; }
            public DateTime? DataDeEmissaoDoPedido { get; set; }
            public int? IdGranja { get; set; }
            public string NomeDaGranja { get; set; }
            public int IdIngrediente { get; set; }
            public int IdLote { get; set; }
            public decimal? QuantidadeProduzida { get; set; }
            public decimal QuantidadeDeIngredienteUtilizada { get; set; }
            public decimal? ParticipacaoNoProduto { get; set; }
        }
    }
}
