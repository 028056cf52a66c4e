namespace Constants.VO
{
    /// <summary>
    /// Direction of an NF-e (tpNF): 0 entry, 1 exit; the invoice stores it in TipoDeNotaFiscal.
    /// </summary>
    public class TipoDeNotaFiscalVO
    {
        public static readonly TipoDeNotaFiscalVO Entrada = new TipoDeNotaFiscalVO(0, "Entrada");
        public static readonly TipoDeNotaFiscalVO Saida = new TipoDeNotaFiscalVO(1, "Saída");

        private TipoDeNotaFiscalVO(int id, string nome)
        {
            Id = id;
            Nome = nome;
        }

        public int Id { get; private set; }

        public string Nome { get; private set; }
    }
}
