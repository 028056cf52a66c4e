using System;
using DataAccess.Entity;
using DataTransfer.DTO;
using System.Data.Linq.SqlClient;
using Constants.Constants.Packing;
using Constants.Constants;
using Constants;
using Domain.interfaces;
using DataAccess.Context;

namespace DataAccess.Reader
{
    /// <summary>
    /// Holds the row shape for packing-house production facts used in reporting; the reader itself
    /// defines no queries.
    /// </summary>
    public class BIProducaoPackingReader : BasicReader
    {
        public BIProducaoPackingReader()
        {
        }
        /// <summary>
        /// One row per pallet of a production order, carrying the packing house, technical sheet,
        /// product and box details needed for reporting.
        /// </summary>
        public class ProducaoPackingFato
        {
            public int IdPallet { get; set; }
            public int NumeroDoPallet { get; set; }
            public int IdOrdemDeProducao { get; set; }
            public DateTime DataDaOrdemDeProducao { get; set; }
            public string SiglaDaPackingHouse { get; set; }
            public string NomeDaPackingHouse { get; set; }
            public string DescricaoDaFichaTecnica { get; set; }
            public int IdProduto { get; set; }
            public string NomeDoProduto { get; set; }
            public string Variedade { get; set; }
            public string Categoria { get; set; }
            public string TipoDeCaixa { get; set; }
            public decimal PesoLiquidoPorCaixa { get; set; }
            public int NumeroDeCaixas { get; set; }
            public decimal PesoLiquidoTotal { get; set; }

            /// <summary>
            /// Parameterless constructor lets query projections and serializers create the row
            /// before setting properties.
            /// </summary>
            public ProducaoPackingFato()
            {

            }

        }
    }
}
