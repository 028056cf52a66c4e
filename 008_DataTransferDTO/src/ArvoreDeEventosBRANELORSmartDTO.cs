/*
 * Describes a three-level year, month and day tree. Month and day nodes repeat their parents' year
 * (and month), so each can format its own label without a reference back up the tree.
 */
using PropertyChanged;
using System.Collections.Generic;

namespace DataTransfer.DTO
{
    [AddINotifyPropertyChangedInterface]
    public class ArvoreDeEventosBRANELORSmartDTO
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
            /// Pads month to two and year to four digits: month 3 of year 5 gives "03/0005".
            /// </summary>
            public string Descricao => $"{Mes:00}/{Ano:0000}";
        }

        public class NodeDia
        {
            public int Dia { get; set; }
            public int Mes { get; set; }
            public int Ano { get; set; }
            public string Descricao => $"{Dia:00}/{Mes:00}/{Ano:0000}";
        }
    }
}
