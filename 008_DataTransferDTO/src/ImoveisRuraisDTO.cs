using System;
using System.Collections.Generic;

namespace DataTransfer.DTO
{
    /// <summary>
    /// A list of rural properties.
    /// </summary>
    public class ImoveisRuraisDTO
    {
        public List<ImovelRuralDTO> Imoveis { get; set; } = new List<ImovelRuralDTO>();
    }
}
