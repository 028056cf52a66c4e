namespace Domain.Vendas
{
    /// <summary>
    /// A state tax registration (inscrição estadual) of a company: the establishment that issues
    /// the NF-e, whose number appears on the documents.
    /// </summary>
    public class InscricaoEstadualBO : BasicBO
    {
        public int IdEmpresa { get; set; }
        public string Nome { get; set; }
        public string Numero { get; set; }
        public bool Ativa { get; set; }
        public bool IsEmissaoDeNFeHabilitada { get; set; }

        /// <summary>
        /// The NF-e numbers of this registration are given by the system, not typed in.
        /// </summary>
        public bool IsNumeracaoAutomatica { get; set; }

        /// <summary>
        /// The MDF-e and CT-e numbers of this registration are given by the system.
        /// </summary>
        public bool IsNumeracaoAutomaticaMDFe { get; set; }
        public bool IsNumeracaoAutomaticaCTe { get; set; }

        /// <summary>
        /// "Produção" or "Homologação": the SEFAZ environment the NF-e of this registration go to.
        /// </summary>
        public string AmbienteNFe { get; set; }
        public bool IsAmbienteNFeProducao => AmbienteNFe == "Produção";
        public bool IsAmbienteNFeHomologacao => AmbienteNFe == "Homologação";

        /// <summary>
        /// "Normal", or the contingency mode the NF-e are issued in since DataEHoraContingencia.
        /// </summary>
        public string ModoNFe { get; set; }
        public System.DateTime? DataEHoraContingencia { get; set; }

        /// <summary>
        /// The establishment's address, the issuer's address on the NF-e.
        /// </summary>
        public EnderecoBO Endereco { get; set; }
    }
}
