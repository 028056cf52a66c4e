namespace Domain.Financeiro
{
    /// <summary>
    /// A municipality, with its IBGE code (the first two digits are its state's code) and its state.
    /// </summary>
    public class MunicipioBO : BasicBO
    {
        public string Nome { get; set; }
        public string CodigoIBGE { get; set; }

        /// <summary>
        /// The name of the municipality's NFS-e authority, printed on the DANFSe.
        /// </summary>
        public string DescricaoNFSe { get; set; }
        public int IdEstado { get; set; }
        public UnidadeDaFederacaoBO Estado { get; set; }
    }
}
