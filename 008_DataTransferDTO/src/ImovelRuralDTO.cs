/*
 * Describes one rural property with its owning company's key and name; Ativo marks whether it is
 * active, and ImoveisRuraisDTO lists these.
 */
using System;
using System.Collections.Generic;

namespace DataTransfer.DTO
{
    /// <summary>
    /// A rural property of a company.
    /// </summary>
    public class ImovelRuralDTO
    {
        public int Id { get; set; }
        public byte[] TimeStamp { get; set; }
        public string Nome { get; set; }
        public int IdEmpresa { get; set; }
        public string NomeDaEmpresa { get; set; }
        public bool Ativo { get; set; }
    }
}
