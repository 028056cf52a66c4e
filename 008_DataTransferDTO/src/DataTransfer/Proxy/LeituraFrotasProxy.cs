using System;

namespace DataTransfer.Proxy
{
    /// <summary>
    /// A read run of the DORNEVO purchases.
    /// </summary>
    public class LeituraFrotasProxy
    {
        public int Id { get; set; }
        public DateTime DataEHora { get; set; }
        public int QuantidadeDeCompras { get; set; }
        public int QuantidadeDeFalhas { get; set; }
    }

    /// <summary>
    /// An open exception: a DORNEVO purchase not accounted, and why.
    /// </summary>
    public class ExcecaoFrotasProxy
    {
        public int Id { get; set; }
        public int IdCompra { get; set; }
        public DateTime Data { get; set; }
        public string Documento { get; set; }
        public string Fornecedor { get; set; }
        public string Categoria { get; set; }
        public decimal Valor { get; set; }
        public string Motivo { get; set; }
    }
}
