/*
 * Carries one fuel fill-up as flat data for outside systems, with each referenced record sent as
 * its Id next to a readable text (fleet code, fuel, storage place, cost centre).
 */
namespace DataTransfer.DTO
{
    /// <summary>
    /// A fuel fill-up of a fixed asset for integrators (ListaAbastecimentosDeCombustivel). The
    /// date travels as yyyyMMdd.
    /// </summary>
    public class AbastecimentoDeCombustivelIntegracaoDTO
    {
        public int IdAbastecimento { get; set; }
        public string Data { get; set; }
        public int IdItemDeImobilizado { get; set; }
        public string CodigoDeFrota { get; set; }
        public string DescricaoDoBem { get; set; }
        public int IdItemDeEstoque { get; set; }
        public string Combustivel { get; set; }
        public int IdLocalDeArmazenagem { get; set; }
        public string LocalDeArmazenagem { get; set; }
        /// <summary>
        /// Null when the fill-up is charged to no cost centre, as AbastecimentoDeCombustivelDTO
        /// also allows.
        /// </summary>
        public int? IdCentroDeCusto { get; set; }
        public string CentroDeCusto { get; set; }
        public decimal Quantidade { get; set; }
        public decimal CustoMedio { get; set; }
        public decimal ValorTotal { get; set; }
    }
}
