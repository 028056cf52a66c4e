using System;
using System.Collections.Generic;

namespace DataTransfer.DTO
{
    /// <summary>
    /// The freight of grain delivery slips: one line per slip with a net freight, with its
    /// carrier and whether its payment is already authorised, and the total of the lines.
    /// </summary>
    public class FretesDeGraosDTO
    {
        public List<FreteDTO> Fretes { get; set; } = new List<FreteDTO>();

        public decimal ValorTotal { get; set; }

        public class FreteDTO
        {
            public int IdRomaneio { get; set; }
            public string Identificador { get; set; }
            public DateTime Data { get; set; }
            public int IdAnoAgricola { get; set; }
            public string Safra { get; set; }
            public int IdItemDeEstoque { get; set; }
            public string NomeDoItemDeEstoque { get; set; }
            public int? IdTransportador { get; set; }
            public string NomeDoTransportador { get; set; }
            public int PesoLiquidoDestino { get; set; }
            public decimal ValorLiquidoFrete { get; set; }
            public int? IdAutorizacaoDePagamentoDoFrete { get; set; }
            public bool PagamentoAutorizado { get; set; }
        }
    }
}
