using System;

namespace DataTransfer.DTO
{
    /// <summary>
    /// Selects approvals by operation, situation, company and request date (each optional).
    /// </summary>
    public class FiltroDeAprovacoesDTO
    {
        public int? CodigoDaOperacao { get; set; }
        public int? CodigoDaSituacao { get; set; }
        public int? IdEmpresa { get; set; }
        public DateTime? DataInicial { get; set; }
        public DateTime? DataFinal { get; set; }
    }
}
