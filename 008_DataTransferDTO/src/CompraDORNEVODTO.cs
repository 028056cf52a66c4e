using System;

namespace DataTransfer.DTO
{
    /// <summary>
    /// A purchase of the DORNEVO fleet system as read from its origin database.
    /// </summary>
    public class CompraDORNEVODTO
    {
        public int Id { get; set; }
        public DateTime Data { get; set; }
        public string Documento { get; set; }
        public string Fornecedor { get; set; }
        public string Categoria { get; set; }
        public decimal Valor { get; set; }
    }
}
