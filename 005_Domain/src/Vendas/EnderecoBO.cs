using Domain.Financeiro;

namespace Domain.Vendas
{
    /// <summary>
    /// The address of a state registration (the issuing establishment), as the NF-e gives it.
    /// </summary>
    public class EnderecoBO
    {
        public string Logradouro { get; set; }
        public string Numero { get; set; }
        public string Complemento { get; set; }
        public string Bairro { get; set; }
        public string Cep { get; set; }
        public int? IdMunicipio { get; set; }
        public MunicipioBO Municipio { get; set; }
    }
}
