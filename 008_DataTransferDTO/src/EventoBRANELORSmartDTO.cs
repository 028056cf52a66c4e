using System;

namespace DataTransfer.DTO
{
    /// <summary>
    /// One BRANELORSmart integration event. In a day's list Dados and Excecoes stay empty and
    /// IsPossuiExcecoes tells whether there is exception text to fetch.
    /// </summary>
    public class EventoBRANELORSmartDTO
    {
        public int Id { get; set; }
        public DateTime DataEHora { get; set; }
        public string Origem { get; set; }
        public int NumeroDeItens { get; set; }
        public int NumeroDeSucessos { get; set; }
        public int NumeroDeExcecoes { get; set; }
        public bool IsPossuiExcecoes { get; set; }
        public string Dados { get; set; }
        public string Excecoes { get; set; }
    }
}
