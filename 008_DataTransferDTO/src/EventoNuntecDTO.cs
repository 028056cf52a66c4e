using System;

namespace DataTransfer.DTO
{
    /// <summary>
    /// One Nuntec sync event. In a day's list Dados and Excecoes stay empty and IsPossuiExcecoes
    /// tells whether there is exception text to fetch.
    /// </summary>
    public class EventoNuntecDTO
    {
        public int Id { get; set; }
        public DateTime DataEHora { get; set; }
        public string Origem { get; set; }
        public bool IsPossuiExcecoes { get; set; }
        public string Dados { get; set; }
        public string Excecoes { get; set; }
    }
}
