namespace Constants.VO
{
    /// <summary>
    /// The situation of an NF-e at SEFAZ, by the code of the document distribution (cSitNFe).
    /// </summary>
    public class SituacaoNFeVO
    {
        public static readonly SituacaoNFeVO Autorizada = new SituacaoNFeVO(1, "Autorizada");

        private SituacaoNFeVO(int codigo, string nome)
        {
            Codigo = codigo;
            Nome = nome;
        }

        public int Codigo { get; private set; }

        public string Nome { get; private set; }
    }
}
