/*
 * Holds the raw-material discard quantities recorded for one production order, one nullable amount
 * per stage (pre-cleaning, harvest, packing), and copies them from the transfer object. Atualiza
 * also copies Id and TimeStamp, so the object takes the DTO's identity and timestamp.
 */
using DataTransfer.DTO;
using Domain.interfaces;
using Domain.Packing;

namespace Domain.Packing
{
    public class DescarteDeMateriaPrimaPackingBO : BasicBO
    {
        public int IdOrdemDeProducao { get; set; }
        public decimal? DescartePreLimpeza { get; set; }
        public decimal? DescarteDeColheita { get; set; }
        public decimal? DescarteDeEmbalamento { get; set; }

        public void Atualiza(DescarteDeMateriaPrimaPackingDTO descarteDTO)
        {
            Id = descarteDTO.Id;
            IdOrdemDeProducao = descarteDTO.IdOrdemDeProducao;
            DescartePreLimpeza = descarteDTO.DescartePreLimpeza;
            DescarteDeColheita = descarteDTO.DescarteDeColheita;
            DescarteDeEmbalamento = descarteDTO.DescarteDeEmbalamento;
            TimeStamp = descarteDTO.TimeStamp;
        }
    }
}
