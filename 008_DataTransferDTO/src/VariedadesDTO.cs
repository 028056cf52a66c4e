/*
 * Fills the variety screen of one crop. It also carries the crop list for the selector and the
 * varieties in a BindingList, so bound controls see rows added or removed.
 */
using System.Collections.Generic;
using System.ComponentModel;

namespace DataTransfer.DTO
{
    /// <summary>
    /// The varieties of one crop, with every crop for the selector (VariedadeManager.Lista).
    /// </summary>
    public class VariedadesDTO
    {
        public int IdCultura { get; set; }
        public List<CulturaDTO> Culturas { get; set; }
        public BindingList<VariedadeDTO> Variedades { get; set; }

        public class CulturaDTO
        {
            public int IdCultura { get; set; }
            public string Nome { get; set; }
        }

        /// <summary>
        /// Inside VariedadesDTO this nested class hides DataTransfer.DTO.VariedadeDTO, so the
        /// Variedades list above holds these rows, not the editable DTO.
        /// </summary>
        public class VariedadeDTO
        {
            public int IdVariedade { get; set; }
            public int IdCultura { get; set; }
            public string Nome { get; set; }
            public bool IsAtiva { get; set; }
            public int Ciclo { get; set; }
        }
    }
}
