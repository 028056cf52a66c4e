namespace Constants.VO
{
    /// <summary>
    /// Situation codes of the ICMS (CST) an NF-e item carries; the item stores the code as text.
    /// </summary>
    public class CstIcmsVO
    {
        public static readonly CstIcmsVO TributacaoMonofasica02 = new CstIcmsVO("02", "Tributação monofásica própria sobre combustíveis");
        public static readonly CstIcmsVO SubstituicaoTributaria10 = new CstIcmsVO("10", "Tributada e com cobrança do ICMS por substituição tributária");
        public static readonly CstIcmsVO TributacaoMonofasica61 = new CstIcmsVO("61", "Tributação monofásica sobre combustíveis cobrada anteriormente");

        private CstIcmsVO(string codigo, string nome)
        {
            Codigo = codigo;
            Nome = nome;
        }

        public string Codigo { get; private set; }

        public string Nome { get; private set; }
    }
}
