/*
 * Pairs one accounting account id with a list of entries, each holding its own id and a reconciled
 * flag.
 */
using PropertyChanged;
using System.Collections.Generic;

namespace DataTransfer.DTO
{
    [AddINotifyPropertyChangedInterface]
    public class ConciliacaoDeRazaoContabilDTO
    {
        public int IdContaContabil { get; set; }
        public List<PartidaDTO> Partidas { get; set; }

        public class PartidaDTO
        {
            public int IdPartida { get; set; }
            public bool IsConciliado { get; set; }
        }
    }
}
