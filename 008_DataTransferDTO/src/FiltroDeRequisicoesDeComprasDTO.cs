using System;

namespace DataTransfer.DTO
{
    /// <summary>
    /// Purchase requisitions dated in a period (both days included), of a company and in a
    /// situation when given; those whose purchase is closed only when asked.
    /// </summary>
    public class FiltroDeRequisicoesDeComprasDTO
    {
        public DateTime DataInicial { get; set; }
        public DateTime DataFinal { get; set; }
        public int? IdEmpresa { get; set; }
        public string SituacaoDaRequisicao { get; set; }
        public bool IsIncluirComprasEncerradas { get; set; }
    }
}
