/*
 * Describes a unit of measure with an optional base unit id and a decimal count of base units.
 */
namespace DataTransfer.DTO
{
    public class UnidadeDeMedidaIntegracaoDTO
    {
        public int IdUnidade { get; set; }
        public string Abreviatura { get; set; }
        public int? IdUnidadeBasica { get; set; }
        public decimal QuantidadeDeUnidadesBasicas { get; set; }
    }
}
