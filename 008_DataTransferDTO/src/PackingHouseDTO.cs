using System;

namespace DataTransfer.DTO
{
    public class PackingHouseDTO
    {
        public int Id { get; set; }
        public Byte[] TimeStamp { get; set; }
        public string Nome { get; set; }
        public string Sigla { get; set; }
        public int IdEmpresa { get; set; }
        public int IdUnidadeDeNegocio { get; set; }
        /// <summary>
        /// Null when the packing house has no cost centre; its production cannot be accounted then.
        /// </summary>
        public int? IdCentroDeCustos { get; set; }
        public bool Ativa { get; set; }
        public string InscricaoEstadual { get; set; }
        public int? IdInscricaoEstadual { get; set; }
        public int? IdLocalDeArmazenagem { get; set; }
    }
}
