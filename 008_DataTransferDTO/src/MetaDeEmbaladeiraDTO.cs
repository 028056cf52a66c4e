/*
 * Carries one packer's production target for a reference date, with display names and an optional
 * overall target.
 */
using System;

namespace DataTransfer.DTO
{
    public class MetaDeEmbaladeiraDTO
    {
        public int Id { get; set; }
        public Byte[] TimeStamp { get; set; }
        public int IdEmbaladeira { get; set; }
        public string NomeDaEmbaladeira { get; set; }
        public string NomeDaPackingHouse { get; set; }
        public DateTime DataDeReferencia { get; set; }
        public decimal ProducaoKg { get; set; }
        /// <summary>
        /// Nullable, so the overall target may be absent while ProducaoKg is always present.
        /// </summary>
        public decimal? MetaGeralKg { get; set; }
    }
}
