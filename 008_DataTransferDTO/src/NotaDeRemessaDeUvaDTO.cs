using System;
using System.Collections.Generic;

namespace DataTransfer.DTO
{
    /// <summary>
    /// The grape remittance note of a shipment: the shipment, its order, packing house and client,
    /// one item per shipped pallet and the totals of boxes and kg.
    /// </summary>
    public class NotaDeRemessaDeUvaDTO
    {
        public int IdExpedicao { get; set; }
        public DateTime DataDaExpedicao { get; set; }
        public int IdOrdemDeProducao { get; set; }
        public string NomeDaPackingHouse { get; set; }
        public int? IdCliente { get; set; }
        public string NomeDoCliente { get; set; }
        public string Observacoes { get; set; }
        public List<ItemDTO> Itens { get; set; }
        public SumarioDTO Sumario { get; set; }

        public class ItemDTO
        {
            public int IdExpedicao { get; set; }
            public int IdPallet { get; set; }
            public int NumeroDoPallet { get; set; }
            public string DescricaoDaFichaTecnica { get; set; }
            public string NomeDoProduto { get; set; }
            public int NumeroDeCaixas { get; set; }
            public decimal Volume { get; set; }
        }

        public class SumarioDTO
        {
            public int NumeroDeCaixas { get; set; }
            public decimal Volume { get; set; }
        }
    }
}
