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

        // The rest of the address the client is known by on the notes (its first EnderecoDeClienteFornecedor).
        public string InscricaoMunicipal { get; set; }
        public string Logradouro { get; set; }
        public string Numero { get; set; }
        public string Complemento { get; set; }
        public string Bairro { get; set; }
        public string Cep { get; set; }
        public PaisBO Pais { get; set; }
        public string Telefone { get; set; }
        public string EmailNFe { get; set; }

        public bool Juridica => !string.IsNullOrWhiteSpace(Cnpj);

        /// <summary>
        /// A client abroad (a country other than Brazil, RFB code 1058).
        /// </summary>
        public bool IsEstrangeiro => Pais != null && Pais.CodigoRFB != "1058";

        public bool IsIsentoDeInscricaoEstadual => string.Equals(InscricaoEstadual?.Trim(), "ISENTO", System.StringComparison.OrdinalIgnoreCase);
        public bool IsPossuiInscricaoEstadual => !string.IsNullOrWhiteSpace(InscricaoEstadual) && !IsIsentoDeInscricaoEstadual;

        /// <summary>
        /// Neither registered nor exempt: not an ICMS taxpayer (indIEDest 9).
        /// </summary>
        public bool IsNaoContribuinteInscricaoEstadual => !IsPossuiInscricaoEstadual && !IsIsentoDeInscricaoEstadual;

        /// <summary>
        /// From the first address recorded for it (none leaves them null).
        /// </summary>
        public string InscricaoEstadual { get; set; }
        public int? IdMunicipio { get; set; }
        public MunicipioBO Municipio { get; set; }

        /// <summary>
        /// Registers (or updates) a participant of a transport bill as an active client: its name,
        /// CNPJ or CPF and state registration.
        /// </summary>
        public void Atualiza(DataTransfer.DTO.CTeDTO.ParticipanteDTO participante)
        {
            if (string.IsNullOrWhiteSpace(participante.Cnpj) && string.IsNullOrWhiteSpace(participante.Cpf))
                throw new System.Exception("CNPJ/CPF do participante não informado!");
            if (string.IsNullOrWhiteSpace(participante.Nome))
                throw new System.Exception("Nome do participante não informado!");
            Nome = participante.Nome.Trim();
            Cnpj = string.IsNullOrWhiteSpace(participante.Cnpj) ? null : participante.Cnpj.Trim();
            Cpf = Cnpj != null || string.IsNullOrWhiteSpace(participante.Cpf) ? null : participante.Cpf.Trim();
            if (!string.IsNullOrWhiteSpace(participante.InscricaoEstadual))
                InscricaoEstadual = participante.InscricaoEstadual.Trim();
            Ativo = true;
        }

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
