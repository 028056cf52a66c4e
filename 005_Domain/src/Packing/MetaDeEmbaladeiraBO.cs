/*
 * Stores one packer's production target in kilograms for one reference date.
 */
using System;

namespace Domain.Packing
{
    public class MetaDeEmbaladeiraBO : BasicBO
    {
        public int IdEmbaladeira { get; set; }
        public DateTime DataDeReferencia { get; set; }
        public decimal ProducaoKg { get; set; }
    }
}
