namespace DataTransfer.DTO
{
    /// <summary>
    /// A service of the national service nomenclature (NBS), with the IBS/CBS situation and
    /// class it is taxed under and the ISS service it corresponds to.
    /// </summary>
    public class ServicoNbsDTO
    {
        public int Id { get; set; }
        public byte[] TimeStamp { get; set; }
        public string Codigo { get; set; }
        public string Nome { get; set; }
        public string IndOp { get; set; }
        public int? IdServicoISS { get; set; }
        public SituacaoTributariaDTO SituacaoTributaria { get; set; }
        public ClasseTributariaDTO ClasseTributaria { get; set; }
    }
}
