using DataTransfer.DTO;

namespace DataTransfer.DTO.IbsCbsIsDTO
{
    /// <summary>
    /// The consumption taxes of a document or item: the IBS/CBS group and the selective tax (IS).
    /// </summary>
    public class IbsCbsIsDTO
    {
        public IbsCbsDTO IbsCbs { get; set; }
        public IsDTO Is { get; set; }
    }

    /// <summary>
    /// The selective tax (Imposto Seletivo) of an item: situation, class, base, rates, taxable
    /// unit and quantity, and value.
    /// </summary>
    public class IsDTO
    {
        public SituacaoTributariaDTO SituacaoTributaria { get; set; }
        public ClasseTributariaDTO ClasseTributaria { get; set; }
        public decimal? ValorBcIs { get; set; }
        public decimal? AliquotaIs { get; set; }
        public decimal? AliquotaIsEspecifica { get; set; }
        public string UTribIs { get; set; }
        public decimal? QuantidadeTributavelIs { get; set; }
        public decimal? ValorIs { get; set; }
    }
}
