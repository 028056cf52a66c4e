/*
 * Holds a packing-house production target in kilograms for a date range. It can be filled from a
 * DTO or from another instance, and both paths drop the time of day so that only dates are kept.
 */
using System;
using DataTransfer.DTO;

namespace Domain.Packing
{
    public class MetaDeProducaoPackingBO : BasicBO
    {
        public DateTime DataInicial { get; set; }
        public DateTime DataFinal { get; set; }
        public decimal ProducaoKg { get; set; }

        public void Atualiza(MetaDeProducaoPackingDTO metaDTO)
        {
            DataInicial = metaDTO.DataInicial.Date;
            DataFinal = metaDTO.DataFinal.Date;
            ProducaoKg = metaDTO.ProducaoKg;
            TimeStamp = metaDTO.TimeStamp;
        }

        public void Atualiza(MetaDeProducaoPackingBO metaBO)
        {
            DataInicial = metaBO.DataInicial.Date;
            DataFinal = metaBO.DataFinal.Date;
            ProducaoKg = metaBO.ProducaoKg;
            TimeStamp = metaBO.TimeStamp;
        }
    }
}
