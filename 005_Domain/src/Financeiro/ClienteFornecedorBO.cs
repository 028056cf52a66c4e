namespace Domain.Financeiro
{
    /// <summary>
    /// A customer, a supplier or both (IsFornecedor), identified by CNPJ or CPF.
    /// </summary>
    public class ClienteFornecedorBO : BasicBO
    {
        public string Nome { get; set; }
        public string NomeFantasia { get; set; }
        public string Cnpj { get; set; }
        public string Cpf { get; set; }
        public bool IsFornecedor { get; set; }
        public bool Ativo { get; set; }

        /// <summary>
        /// From the first address recorded for it (none leaves them null).
        /// </summary>
        public string InscricaoEstadual { get; set; }
        public int? IdMunicipio { get; set; }
        public MunicipioBO Municipio { get; set; }

        /// <summary>
        /// The CNPJ when one is given, otherwise the CPF (null when neither is).
        /// </summary>
        public string CnpjCpf
        {
            get
            {
                return string.IsNullOrWhiteSpace(Cnpj) ? Cpf : Cnpj;
            }
        }
    }
}
