using System;

namespace DataTransfer.Proxy.FrotasAPI
{
    /// <summary>
    /// A file linked to a fleet service order, without its content (ConsultaArquivoDeOS gives it).
    /// </summary>
    public class ArquivoDeOrdemDeServicoFrotasDTO
    {
        public int Id { get; set; }
        public string Nome { get; set; }
        public string Extensao { get; set; }
        public DateTime DataEHora { get; set; }
    }
}
