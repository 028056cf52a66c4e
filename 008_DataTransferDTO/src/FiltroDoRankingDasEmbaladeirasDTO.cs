/*
 * Holds a production date and a packing-house id as a filter, with change notification woven in.
 */
using PropertyChanged;
using System;

namespace DataTransfer.DTO
{
    [AddINotifyPropertyChangedInterface]
    public class FiltroDoRankingDasEmbaladeirasDTO
    {
        public DateTime DataDaProducao { get; set; }
        public int IdPackingHouse { get; set; }



        /// <summary>
        /// Overwrites both of destino's fields with origem's values; neither argument may be null.
        /// </summary>
        public static void Copia(FiltroDoRankingDasEmbaladeirasDTO origem, FiltroDoRankingDasEmbaladeirasDTO destino)
        {
            destino.DataDaProducao = origem.DataDaProducao;
            destino.IdPackingHouse = origem.IdPackingHouse;
        }

        /// <summary>
        /// Builds a fresh instance and fills it through Copia, so later edits to the copy leave
        /// this instance untouched.
        /// </summary>
        public FiltroDoRankingDasEmbaladeirasDTO Clona()
        {
            FiltroDoRankingDasEmbaladeirasDTO copia = new FiltroDoRankingDasEmbaladeirasDTO();
            Copia(this, copia);
            return copia;
        }
    }
}
