/*
 * Groups sync-event days into years, months and days; month and day nodes repeat their year and
 * month, so each node builds its own label.
 */
using System.Collections.Generic;

namespace DataTransfer.DTO
{
    /// <summary>
    /// The days that have Nuntec sync events, as a year, month and day tree.
    /// </summary>
    public class ArvoreDeEventosNuntecDTO
    {
        public List<NodeAno> Anos { get; set; }

        public class NodeAno
        {
            public int Ano { get; set; }
            public List<NodeMes> Meses { get; set; }
        }

        public class NodeMes
        {
            public int Mes { get; set; }
            public int Ano { get; set; }
            public List<NodeDia> Dias { get; set; }
            /// <summary>
            /// The 00 and 0000 formats pad with leading zeros, so month 7 shows as 07.
            /// </summary>
            public string Descricao => $"{Mes:00}/{Ano:0000}";
        }

        public class NodeDia
        {
            public int Dia { get; set; }
            public int Mes { get; set; }
            public int Ano { get; set; }
            /// <summary>
            /// Day 5 shows as 05; the slashes are literal text, not format characters.
            /// </summary>
            public string Descricao => $"{Dia:00}/{Mes:00}/{Ano:0000}";
        }
    }
}
