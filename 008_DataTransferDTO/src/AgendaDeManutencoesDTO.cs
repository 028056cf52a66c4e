using System;
using System.Collections.Generic;

namespace DataTransfer.DTO
{
    /// <summary>
    /// The maintenances of the agenda, by due date. IsAtrasada: still pending after its due day.
    /// </summary>
    public class AgendaDeManutencoesDTO
    {
        public List<Manutencao> Manutencoes { get; set; }

        public class Manutencao
        {
            public int Id { get; set; }
            public int IdRegraDeManutencao { get; set; }
            public int IdItemDeImobilizado { get; set; }
            public string Descricao { get; set; }
            public DateTime DataPrevista { get; set; }
            public DateTime? DataRealizada { get; set; }
            public bool IsAtrasada { get; set; }
        }
    }
}
