namespace Constants.VO
{
    /// <summary>
    /// Purpose of an NF-e (finNFe); the invoice stores the code in Finalidade.
    /// </summary>
    public class FinalidadeDeNFeVO
    {
        public static readonly FinalidadeDeNFeVO Ajuste = new FinalidadeDeNFeVO(3, "NF-e de ajuste");
        public static readonly FinalidadeDeNFeVO Devolucao = new FinalidadeDeNFeVO(4, "Devolução de mercadoria");

        private FinalidadeDeNFeVO(int codigo, string nome)
        {
            Codigo = codigo;
            Nome = nome;
        }

        public int Codigo { get; private set; }

        public string Nome { get; private set; }
    }
}
