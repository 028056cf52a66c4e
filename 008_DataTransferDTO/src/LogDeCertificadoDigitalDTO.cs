using System;

namespace DataTransfer.DTO
{
    /// <summary>
    /// One entry of a certificate's log: who did what, when and from where.
    /// </summary>
    public class LogDeCertificadoDigitalDTO
    {
        public int Id { get; set; }
        public DateTime DataEHora { get; set; }
        public string NomeDoUsuario { get; set; }
        public string Operacao { get; set; }
        public string DescricaoDaOperacao { get; set; }
        public string NomeDaEmpresa { get; set; }
        public string Descricao { get; set; }
        public string NomeDoComputador { get; set; }
        public string EnderecoIp { get; set; }
    }
}
