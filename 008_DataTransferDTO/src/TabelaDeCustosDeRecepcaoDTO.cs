using System;
using System.Collections.Generic;

namespace DataTransfer.DTO
{
    /// <summary>
    /// Reception cost table of a stock item with its moisture bands.
    /// </summary>
    public class TabelaDeCustosDeRecepcaoDTO
    {
        public int Id { get; set; }
        public Byte[] TimeStamp { get; set; }
        public string Nome { get; set; }
        public int IdItemDeEstoque { get; set; }
        public bool Ativa { get; set; }
        public List<Faixa> Faixas { get; set; } = new List<Faixa>();

        /// <summary>
        /// One band: up to Umidade percent of moisture, the cost per tonne (charged in money) or
        /// the percentage of the product retained (charged in product).
        /// </summary>
        public class Faixa
        {
            public int Id { get; set; }
            public int IdTabela { get; set; }
            public decimal Umidade { get; set; }
            public decimal CustoPorTonelada { get; set; }
            public decimal PercDeRetencao { get; set; }
        }
    }
}
