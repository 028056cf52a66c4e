using System;
using System.Collections.Generic;

namespace DataTransfer.DTO
{
    /// <summary>
    /// Report of the lots of ingredients that entered the feed mill's storage location: when each
    /// lot entered, how much entered and was consumed there, and its first and last use.
    /// </summary>
    public class RelatorioDeLotesIngredientesParaRacoesDTO
    {
        public List<Item> Itens { get; set; } = new List<Item>();

        public class Item
        {
            public int IdLote { get; set; }
            public string NumeroDoLote { get; set; }
            public DateTime? DataDeValidade { get; set; }
            public int IdItemDeEstoque { get; set; }
            public string NomeDoItemDeEstoque { get; set; }
            public DateTime DataDeEntrada { get; set; }
            public decimal QuantidadeEntrada { get; set; }
            public decimal QuantidadeConsumida { get; set; }
            public DateTime? PrimeiroUso { get; set; }
            public DateTime? UltimoUso { get; set; }
        }
    }
}
