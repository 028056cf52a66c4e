using System;
using System.Collections.Generic;

namespace DataTransfer.DTO
{
    /// <summary>
    /// A livestock cost allocation: the amounts of the origins are spread over the destination
    /// cost centres (one per lot or local) by capacity ("Capacidade"), by production ("Produção")
    /// or by the percentage of each destination ("Percentagem"). IdAnoAgricola 0 means the year
    /// of DataReferencia.
    /// </summary>
    public class RateioPecuarioDTO
    {
        public int IdAnoAgricola { get; set; }
        public DateTime DataReferencia { get; set; }
        public string Metodo { get; set; }
        public List<OrigemDTO> Origens { get; set; } = new List<OrigemDTO>();
        public List<DestinoDTO> Destinos { get; set; } = new List<DestinoDTO>();

        /// <summary>
        /// An amount to allocate from one account of a cost centre; a negative amount allocates a
        /// credit balance.
        /// </summary>
        public class OrigemDTO
        {
            public int IdEmpresa { get; set; }
            public int IdCentroDeCusto { get; set; }
            public int IdConta { get; set; }
            public decimal ValorARatear { get; set; }
        }

        /// <summary>
        /// A destination cost centre, for a livestock local and optionally one of its lots;
        /// Percentagem (0 to 100) is used by the "Percentagem" method only.
        /// </summary>
        public class DestinoDTO
        {
            public int IdCentroDeCusto { get; set; }
            public int? IdUnidadeDeNegocio { get; set; }
            public int IdLocal { get; set; }
            public int? IdLote { get; set; }
            public decimal Percentagem { get; set; }
        }
    }
}
