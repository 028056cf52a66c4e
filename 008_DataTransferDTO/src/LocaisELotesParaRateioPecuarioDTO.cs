using System;
using System.Collections.Generic;

namespace DataTransfer.DTO
{
    /// <summary>
    /// The lots of animals, with their livestock locations, among which a livestock cost
    /// allocation can be spread.
    /// </summary>
    public class LocaisELotesParaRateioPecuarioDTO
    {
        public List<Item> Itens { get; set; } = new List<Item>();

        public class Item
        {
            public int IdLocal { get; set; }
            public string NomeDoLocal { get; set; }
            public int IdLote { get; set; }
            public string NumeroDoLote { get; set; }
            public DateTime DataDaEntrada { get; set; }
            public DateTime? DataDaSaida { get; set; }
        }
    }
}
