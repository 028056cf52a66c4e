using System.Collections.Generic;

namespace DataTransfer.DTO
{
    /// <summary>
    /// A company exchanged with outside systems, with its addresses and the users allowed to act
    /// for it. CnpjCpf holds digits only.
    /// </summary>
    public class EmpresaIntegracaoDTO
    {
        public int IdEmpresa { get; set; }
        public string RazaoSocial { get; set; }
        public string NomeFantasia { get; set; }
        public string CnpjCpf { get; set; }
        public bool IsAtiva { get; set; }
        public List<EnderecoDTO> Enderecos { get; set; }
        public List<UsuarioAutorizadoDTO> UsuariosAutorizados { get; set; }

        /// <summary>
        /// Cidade is the municipality's name (at most 60 characters) and Estado the federative
        /// unit's abbreviation.
        /// </summary>
        public class EnderecoDTO
        {
            public int IdEmpresa { get; set; }
            public string Logradouro { get; set; }
            public string Numero { get; set; }
            public string Complemento { get; set; }
            public string Bairro { get; set; }
            public string Cidade { get; set; }
            public string Estado { get; set; }
            public string Cep { get; set; }
        }

        public class UsuarioAutorizadoDTO
        {
            public int IdEmpresa { get; set; }
            public int IdUsuario { get; set; }
            public string Nome { get; set; }
        }
    }
}
