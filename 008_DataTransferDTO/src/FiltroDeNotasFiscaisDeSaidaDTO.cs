using System.Collections.Generic;

namespace DataTransfer.DTO
{
    /// <summary>
    /// Filter of the outgoing notes list: issue period, companies, clients (each list applies when its flag is set) and, optionally, the note number.
    /// </summary>
    public class FiltroDeNotasFiscaisDeSaidaDTO
    {
        public BasicPeriodoDTO Periodo { get; set; }
        public List<int> IdsEmpresas { get; set; }
        public List<int> IdsClientes { get; set; }
        public bool IsFiltrarEmpresas { get; set; }
        public bool IsFiltrarClientes { get; set; }
        public string NumeroNotaFiscal { get; set; }
    }
}
