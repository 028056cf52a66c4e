using System;

namespace DataTransfer.DTO
{
    /// <summary>
    /// Livestock lot with the name of the livestock location that holds it.
    /// </summary>
    public class LoteDeAnimaisDTO
    {
        public int Id { get; set; }
        public int IdLocal { get; set; }
        public string NomeDoLocal { get; set; }
        public string Numero { get; set; }
        public Byte[] TimeStamp { get; set; }
    }
}
