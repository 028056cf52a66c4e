using System;

namespace DataTransfer.DTO
{
    /// <summary>
    /// The rate of a currency in reais on one date, buying and selling.
    /// </summary>
    public class ValorDeMoedaDTO
    {
        public int Id { get; set; }
        public int IdMoeda { get; set; }
        public DateTime Data { get; set; }
        public decimal ValorCompra { get; set; }
        public decimal ValorVenda { get; set; }
    }
}
