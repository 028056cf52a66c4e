/*
 * Describes a stock item for integration. Its type, unit of measure and group are nested as small
 * objects of an id plus one label, alongside the reference, alternative reference and application
 * strings.
 */
namespace DataTransfer.DTO
{
    public class ItemDeEstoqueIntegracaoDTO
    {
        public int IdItem { get; set; }
        public string Nome { get; set; }
        public TipoDeEstoqueDTO TipoDeEstoque { get; set; }
        public UnidadeDeMedidaDTO UnidadeDeMedida { get; set; }
        public GrupoDeEstoqueDTO GrupoDeEstoque { get; set; }
        public string Referencia { get; set; }
        public string ReferenciaAlternativa { get; set; }
        public string Aplicacao { get; set; }

        /// <summary>
        /// These nested types use prefixed id names (IdTipoDeEstoque, IdGrupo), unlike the plain Id
        /// of the same-named types in the stock movement DTO, so the two sets are not
        /// interchangeable.
        /// </summary>
        public class TipoDeEstoqueDTO
        {
            public int IdTipoDeEstoque { get; set; }
            public string Nome { get; set; }
        }

        public class UnidadeDeMedidaDTO
        {
            public int IdUnidadeDeMedida { get; set; }
            public string Abreviatura { get; set; }
        }

        public class GrupoDeEstoqueDTO
        {
            public int IdGrupo { get; set; }
            public string Nome { get; set; }
        }
    }
}
