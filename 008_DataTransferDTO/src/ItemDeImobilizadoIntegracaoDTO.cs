/*
 * A flat fixed-asset row for integration readers, with keys and the category name only, without
 * the acquisition and depreciation fields of ItemDeImobilizadoDTO; IdItemPai links to a parent
 * item when set.
 */
namespace DataTransfer.DTO
{
    /// <summary>
    /// A fixed-asset item for integrators (ItemDeImobilizadoIntegracaoReader).
    /// </summary>
    public class ItemDeImobilizadoIntegracaoDTO
    {
        public int Id { get; set; }
        public string Descricao { get; set; }
        public string CodigoDeFrota { get; set; }
        public int? IdCategoria { get; set; }
        public string Categoria { get; set; }
        public int IdEmpresa { get; set; }
        public int? IdUnidadeDeNegocio { get; set; }
        public int? IdCentroDeCusto { get; set; }
        public int? IdItemPai { get; set; }
        public bool Ativo { get; set; }
    }
}
