/*
 * Plain data holder for one stock item's grouping, storage, unit, quantity and money figures, with
 * no logic of its own.
 */
namespace DataTransfer.DTO
{
    public class EstoqueDePecaIntegracaoDTO
    {
        public int IdItem { get; set; }
        public string Grupo { get; set; }
        public string Item { get; set; }
        public string LocalDeArmazenagem { get; set; }
        public string UnidadeDeMedida { get; set; }
        /// <summary>
        /// Nullable, so an unset minimum stays distinct from a minimum of zero.
        /// </summary>
        public decimal? EstoqueMinimo { get; set; }
        public decimal Quantidade { get; set; }
        public decimal ValorTotal { get; set; }
        public decimal CustoMedio { get; set; }
    }
}
