using System;

namespace DataTransfer.DTO
{
    /// <summary>
    /// A note on what a version of the system brought, and whether the user has seen it.
    /// </summary>
    public class BoletimDeVersaoDTO
    {
        public int Id { get; set; }
        public string Versao { get; set; }
        public DateTime DataDePublicacao { get; set; }
        public string Titulo { get; set; }
        public string Texto { get; set; }
        public bool IsVisualizado { get; set; }
    }
}
