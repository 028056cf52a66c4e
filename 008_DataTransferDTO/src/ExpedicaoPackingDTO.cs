using System;
using System.Collections.Generic;

namespace DataTransfer.DTO
{
    /// <summary>
    /// A shipment of pallets of one packing production order: when it left and which pallets went.
    /// </summary>
    public class ExpedicaoPackingDTO
    {
        public int Id { get; set; }
        public Byte[] TimeStamp { get; set; }
        public int IdOrdemDeProducao { get; set; }
        public DateTime DataDaExpedicao { get; set; }
        public string Observacoes { get; set; }
        public List<int> IdsPallets { get; set; } = new List<int>();
    }
}
