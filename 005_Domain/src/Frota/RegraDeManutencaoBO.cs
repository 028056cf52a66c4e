using System;

namespace Domain.Frota
{
    /// <summary>
    /// A line of the fleet's maintenance plan: a maintenance of a fixed-asset item repeated every
    /// IntervaloEmDias days, counted from DataInicial until the first one is done.
    /// </summary>
    public class RegraDeManutencaoBO : BasicBO
    {
        public int IdItemDeImobilizado { get; set; }
        public string Descricao { get; set; }
        public int IntervaloEmDias { get; set; }
        public DateTime DataInicial { get; set; }
        public bool Ativa { get; set; }
    }
}
