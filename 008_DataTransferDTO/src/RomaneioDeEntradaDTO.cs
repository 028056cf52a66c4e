using System;

namespace DataTransfer.DTO
{
    /// <summary>
    /// A grain delivery slip entering a storage location, as the client sends it: Id 0 for a new
    /// one. TipoDeOrigem "LAVOURA" is grain from an own field (IdLavoura); any other origin is a
    /// producer's grain, identified by its state registration.
    /// </summary>
    public class RomaneioDeEntradaDTO
    {
        public int Id { get; set; }
        public DateTime Data { get; set; }
        public int IdAnoAgricola { get; set; }
        public string Safra { get; set; }
        public int IdItemDeEstoque { get; set; }
        public string TipoDeOrigem { get; set; }
        public int? IdLavoura { get; set; }
        public string InscricaoEstadual { get; set; }
        public int? NumeroRomaneioOrigem { get; set; }
        public string NumeroNotaFiscalOrigem { get; set; }
        public int? IdLocalDestino { get; set; }
        public int? NumeroRomaneioDestino { get; set; }
        public string NumeroNotaFiscalDestino { get; set; }
        public int PesoLiquidoDestino { get; set; }
        public decimal PercentagemDeUmidade { get; set; }
        public int? IdTransportador { get; set; }
        public decimal ValorLiquidoFrete { get; set; }
    }
}
