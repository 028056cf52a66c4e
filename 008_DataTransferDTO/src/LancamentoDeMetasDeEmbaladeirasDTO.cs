/*
 * Requests a production target in kilograms for a set of packer ids over the range from
 * DataInicial to DataFinal.
 */
using System;
using System.Collections.Generic;

namespace DataTransfer.DTO
{
    public class LancamentoDeMetasDeEmbaladeirasDTO
    {
        public DateTime DataInicial { get; set; }
        public DateTime DataFinal { get; set; }
        public List<int> IdsEmbaladeiras { get; set; }
        public decimal ProducaoKg { get; set; }
    }
}
