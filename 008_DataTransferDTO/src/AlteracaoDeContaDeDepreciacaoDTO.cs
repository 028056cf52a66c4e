using System;
using System.Collections.Generic;

namespace DataTransfer.DTO
{
    /// <summary>
    /// One depreciation account applied to every id listed in IdsItens.
    /// </summary>
    public class AlteracaoDeContaDeDepreciacaoDTO
    {
        public List<int> IdsItens { get; set; }
        public int? IdConta { get; set; }
    }
}
