namespace Constants.VO
{
    /// <summary>
    /// NF-e events registered with SEFAZ, by event code (tpEvento).
    /// </summary>
    public class TipoDeEventoNFeVO
    {
        public static readonly TipoDeEventoNFeVO AverbacaoDeExportacao = new TipoDeEventoNFeVO("790700", "Averbação para Exportação");

        private TipoDeEventoNFeVO(string codigo, string nome)
        {
            Codigo = codigo;
            Nome = nome;
        }

        public string Codigo { get; private set; }

        public string Nome { get; private set; }
    }
}
