using System;

namespace DataTransfer.DTO
{
    /// <summary>
    /// A packer of a packing house; IdFuncionario is null for an outsourced packer.
    /// </summary>
    public class EmbaladeiraDTO
    {
        public int Id { get; set; }
        public Byte[] TimeStamp { get; set; }
        public string Nome { get; set; }
        public int IdPackingHouse { get; set; }
        public string NomeDaPackingHouse { get; set; }
        public int? IdFuncionario { get; set; }
    }
}
