namespace Domain.Financeiro
{
    /// <summary>
    /// A municipality, with its IBGE code and its state.
    /// </summary>
    public class MunicipioBO : BasicBO
    {
        public string Nome { get; set; }
        public string CodigoIBGE { get; set; }
        public int IdEstado { get; set; }
        public UnidadeDaFederacaoBO Estado { get; set; }
    }
}
