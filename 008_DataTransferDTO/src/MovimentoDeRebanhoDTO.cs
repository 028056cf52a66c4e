using System;

namespace DataTransfer.DTO
{
    /// <summary>
    /// A movement of the livestock herd: animals entering (Natureza "ENTRADA") or leaving ("SAIDA")
    /// a lot of a livestock location, with their weight, the transit permit (GTA) and the document
    /// behind them; the two movements of a transfer share IdTransferencia.
    /// </summary>
    public class MovimentoDeRebanhoDTO
    {
        public int Id { get; set; }
        public Byte[] TimeStamp { get; set; }
        public DateTime Data { get; set; }
        public int IdEmpresa { get; set; }
        public int IdLocal { get; set; }
        public string NomeDoLocal { get; set; }
        public int IdLote { get; set; }
        public string NumeroDoLote { get; set; }
        public int IdTipoDeMovimento { get; set; }
        public string Natureza { get; set; }
        public int NumeroDeAnimais { get; set; }
        public decimal? Peso { get; set; }
        public decimal? GanhoDePeso { get; set; }
        public string NumeroDaGTA { get; set; }
        public int? IdEmpresaGTA { get; set; }
        public string NumeroDocumento { get; set; }
        public int? IdTransferencia { get; set; }
        public int? IdPesagemVacinacao { get; set; }
    }
}
