/*
 * Identifies a budget by number and version, valid between an initial and a final date.
 */
using System;

namespace DataTransfer.DTO
{
    public class OrcamentoDTO
    {
        public int Id { get; set; }
        public int Numero { get; set; }
        public int Versao { get; set; }
        public DateTime DataInicial { get; set; }
        public DateTime DataFinal { get; set; }
    }
}
