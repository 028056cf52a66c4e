using System;

namespace DataTransfer.DTO
{
    /// <summary>
    /// A production stage (etapa de produção) by name.
    /// </summary>
    public class EtapaDeProducaoDTO
    {
        public int Id { get; set; }
        public Byte[] TimeStamp { get; set; }
        public string Nome { get; set; }
    }
}
