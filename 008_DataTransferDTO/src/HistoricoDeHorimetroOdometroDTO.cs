using System;
using System.Collections.Generic;

namespace DataTransfer.DTO
{
    /// <summary>
    /// One line of an item's meter history: a reading taken at a maintenance, or a reset (Zeramento)
    /// from which the meter restarted at zero.
    /// </summary>
    public class HistoricoDeHorimetroOdometroDTO
    {
        public DateTime Data { get; set; }
        public decimal? Leitura { get; set; }
        public bool Zeramento { get; set; }
        public string Descricao { get; set; }
    }
}
