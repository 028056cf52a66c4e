namespace Constants.VO
{
    /// <summary>
    /// The situations of an approval (Aprovacao.CodigoDaSituacao); an approved or rejected
    /// purchase without order keeps the code (NotaFiscalDeCompra.SituacaoDeCompraSemOrdem).
    /// </summary>
    public static class SituacaoDeAprovacaoVO
    {
        public const int Pendente = 0;
        public const int Aprovada = 1;
        public const int Indeferida = 2;
        public const int Cancelada = 3;

        public static string Descricao(int codigo)
        {
            switch (codigo)
            {
                case Pendente: return "Pendente";
                case Aprovada: return "Aprovada";
                case Indeferida: return "Indeferida";
                case Cancelada: return "Cancelada";
                default: return null;
            }
        }
    }
}
