using System.Collections.Generic;
using Infra.Type;

namespace DataTransfer.DTO
{
    /// <summary>
    /// What a storage cost calculation runs on: the stock item, the fortnights from QuinzenaInicial
    /// to QuinzenaFinal and, for one contract, its locations and the charging parameters of its
    /// product. The client sends the contracts (IdsContratos); ParaContrato fills the rest for each.
    /// </summary>
    public class ParametrosCustosDeArmazenagemDTO
    {
        public List<int> IdsContratos { get; set; } = new List<int>();
        public int IdItemDeEstoque { get; set; }
        public Quinzena QuinzenaInicial { get; set; }
        public Quinzena QuinzenaFinal { get; set; }
        public List<int> IdsLocaisDeArmazenagem { get; set; } = new List<int>();
        public int IdTabelaDeCustosDeRecepcao { get; set; }
        public string FormaDeCobrancaDosCustosDeRecepcao { get; set; }
        public string FormaDeCobrancaoDosCustosDeArmazenagem { get; set; }
        public decimal TaxaDeArmazenagem { get; set; }
        public decimal PercentagemDeQuebraTecnica { get; set; }

        /// <summary>
        /// The parameters of one contract: this item and period at the contract's location, with
        /// the charging parameters of the contract's product.
        /// </summary>
        public ParametrosCustosDeArmazenagemDTO ParaContrato(int idLocalDeArmazenagem, int idTabelaDeCustosDeRecepcao, string formaDeCobrancaDosCustosDeRecepcao,
                                                             string formaDeCobrancaDosCustosDeArmazenagem, decimal taxaDeArmazenagem, decimal percentagemDeQuebraTecnica)
        {
            return new ParametrosCustosDeArmazenagemDTO
            {
                IdsContratos = new List<int>(IdsContratos),
                IdItemDeEstoque = IdItemDeEstoque,
                QuinzenaInicial = QuinzenaInicial,
                QuinzenaFinal = QuinzenaFinal,
                IdsLocaisDeArmazenagem = new List<int> { idLocalDeArmazenagem },
                IdTabelaDeCustosDeRecepcao = idTabelaDeCustosDeRecepcao,
                FormaDeCobrancaDosCustosDeRecepcao = formaDeCobrancaDosCustosDeRecepcao,
                FormaDeCobrancaoDosCustosDeArmazenagem = formaDeCobrancaDosCustosDeArmazenagem,
                TaxaDeArmazenagem = taxaDeArmazenagem,
                PercentagemDeQuebraTecnica = percentagemDeQuebraTecnica
            };
        }
    }
}
