using System;

namespace DataTransfer.DTO
{
    /// <summary>
    /// Feed consumed by a lot of animals on a date, taken from a storage location; the value is
    /// the location's average cost at the save.
    /// </summary>
    public class ConsumoDeRacoesDTO
    {
        public int Id { get; set; }
        public Byte[] TimeStamp { get; set; }
        public DateTime Data { get; set; }
        public int IdEmpresa { get; set; }
        public int IdLote { get; set; }
        public string NumeroDoLote { get; set; }
        public int IdLocal { get; set; }
        public string NomeDoLocal { get; set; }
        public int IdItemDeEstoque { get; set; }
        public string NomeDoItemDeEstoque { get; set; }
        public int IdLocalDeArmazenagem { get; set; }
        public string NomeDoLocalDeArmazenagem { get; set; }
        public decimal Quantidade { get; set; }
        public decimal Valor { get; set; }
    }

    /// <summary>
    /// Feed consumptions of a livestock location (or of one lot; 0 means all) in a period.
    /// </summary>
    public class FiltroDeConsumosDeRacoesDTO
    {
        public int IdLocal { get; set; }
        public int IdLote { get; set; }
        public DateTime DataInicial { get; set; }
        public DateTime DataFinal { get; set; }
    }
}
