namespace DataTransfer.DTO
{
    /// <summary>
    /// A client or supplier with the address it is known by on a note (recipient or delivery place). Juridica when it
    /// has a CNPJ; Municipio, Estado and Pais are names, IdMunicipio is 0 when none is recorded.
    /// </summary>
    public class ClienteFornecedorDTO
    {
        public int Id { get; set; }
        public string Nome { get; set; }
        public string NomeFantasia { get; set; }
        public string Cnpj { get; set; }
        public string Cpf { get; set; }
        public bool Juridica { get; set; }
        public string InscricaoEstadual { get; set; }
        public bool IsPossuiInscricaoEstadual { get; set; }
        public string Logradouro { get; set; }
        public string Numero { get; set; }
        public string Complemento { get; set; }
        public string Bairro { get; set; }
        public string Cep { get; set; }
        public int IdMunicipio { get; set; }
        public string Municipio { get; set; }
        public string Estado { get; set; }
        public string Pais { get; set; }
        public string Telefone { get; set; }
        public string EmailNFe { get; set; }
    }
}
