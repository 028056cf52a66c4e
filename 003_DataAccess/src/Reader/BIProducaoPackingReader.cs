using System;
using System.Collections.Generic;
using System.Linq;
using Dapper;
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
    /// Packing-house production facts (one row per pallet) for reporting.
    /// </summary>
    public class BIProducaoPackingReader : BasicReader
    {
        public BIProducaoPackingReader()
        {
        }

        /// <summary>
        /// The pallets of the production orders launched from dataInicial to dataFinal, both days
        /// included, with the order's packing house, the pallet's sheet, the sheet's product, its
        /// varieties (one, or two joined by " / ") and category (CategoriaDeProdutoPacking), the box
        /// type (MISTA when the product is packed from two varieties, SIMPLES otherwise), the
        /// box's net weight and the pallet's boxes and kg; by order date, order and pallet number.
        /// </summary>
        public List<ProducaoPackingFato> ListaProducao(DateTime dataInicial, DateTime dataFinal)
        {
            const string sql = @"
SELECT [pl].[Id] AS [IdPallet], [pl].[NumeroDoPallet], [o].[Id] AS [IdOrdemDeProducao], [o].[DataDeLancamento] AS [DataDaOrdemDeProducao],
       [p].[Sigla] AS [SiglaDaPackingHouse], [p].[Nome] AS [NomeDaPackingHouse], [f].[Descricao] AS [DescricaoDaFichaTecnica],
       [i].[Id] AS [IdProduto], [i].[Nome] AS [NomeDoProduto],
       CASE WHEN [v2].[Id] IS NULL THEN [v1].[Nome] ELSE [v1].[Nome] + ' / ' + [v2].[Nome] END AS [Variedade],
       [c].[Categoria],
       CASE WHEN [c].[IdVariedade1] IS NOT NULL AND [c].[IdVariedade2] IS NOT NULL THEN 'MISTA' ELSE 'SIMPLES' END AS [TipoDeCaixa],
       [f].[PesoLiquido] AS [PesoLiquidoPorCaixa], [pl].[Caixas] AS [NumeroDeCaixas], [pl].[Volume] AS [PesoLiquidoTotal]
FROM [PalletDaProducaoPacking] [pl]
INNER JOIN [OrdemDeProducaoPacking] [o] ON [o].[Id] = [pl].[IdOrdemDeProducao]
INNER JOIN [FichaTecnicaPacking] [f] ON [f].[Id] = [pl].[IdFichaTecnica]
INNER JOIN [ItemDeEstoque] [i] ON [i].[Id] = [f].[IdProduto]
LEFT OUTER JOIN [PackingHouse] [p] ON [p].[Id] = [o].[IdPackingHouse]
LEFT OUTER JOIN [CategoriaDeProdutoPacking] [c] ON [c].[IdItemDeEstoque] = [i].[Id]
LEFT OUTER JOIN [Variedade] [v1] ON [v1].[Id] = [c].[IdVariedade1]
LEFT OUTER JOIN [Variedade] [v2] ON [v2].[Id] = [c].[IdVariedade2]
WHERE [o].[DataDeLancamento] >= @dataInicial AND [o].[DataDeLancamento] < @diaSeguinteAoFinal
ORDER BY [o].[DataDeLancamento], [o].[Id], [pl].[NumeroDoPallet]";
            return Db.Connection.Query<ProducaoPackingFato>(sql, new { dataInicial = dataInicial.Date, diaSeguinteAoFinal = dataFinal.Date.AddDays(1) }, Db.Transaction).ToList();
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
