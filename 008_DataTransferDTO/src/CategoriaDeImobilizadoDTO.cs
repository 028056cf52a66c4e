using System;
using System.Collections.Generic;

namespace DataTransfer.DTO
{
    /// <summary>
    /// A category of fixed-asset items and whether its items consume fuel.
    /// </summary>
    public class CategoriaDeImobilizadoDTO
    {
        public int Id { get; set; }
        public string Nome { get; set; }
        public bool ConsomeCombustivel { get; set; }
    }
}
