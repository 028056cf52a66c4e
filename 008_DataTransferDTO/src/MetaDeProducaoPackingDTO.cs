/*
 * Carries a packing production target in kilograms for a date range, with an id and a timestamp
 * byte array.
 */
using System;

namespace DataTransfer.DTO
{
    public class MetaDeProducaoPackingDTO
    {
        public Byte[] TimeStamp { get; set; }
        public int Id { get; set; }
        public DateTime DataInicial { get; set; }
        public DateTime DataFinal { get; set; }
        public decimal ProducaoKg { get; set; }
    }
}
