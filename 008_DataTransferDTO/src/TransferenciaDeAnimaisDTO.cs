using System;

namespace DataTransfer.DTO
{
    /// <summary>
    /// A transfer of animals from one lot to another: it leaves the origin lot and enters the
    /// destination lot on the same date, with the same weight and transit permit.
    /// </summary>
    public class TransferenciaDeAnimaisDTO
    {
        public DateTime Data { get; set; }
        public int IdEmpresa { get; set; }
        public int IdTipoDeMovimento { get; set; }
        public int IdLoteDeOrigem { get; set; }
        public int IdLoteDeDestino { get; set; }
        public int NumeroDeAnimais { get; set; }
        public decimal? Peso { get; set; }
        public string NumeroDaGTA { get; set; }
        public int? IdEmpresaGTA { get; set; }
        public string NumeroDocumento { get; set; }
    }
}
