using System;

namespace Domain.Estoques
{
    /// <summary>
    /// A weighing of a truck on a scale, with the weights linked to documents (the stock movements
    /// that carry it), read from the view of links.
    /// </summary>
    public class PesagemBO : BasicBO
    {
        public int IdBalanca { get; set; }
        public int NumeroDoTicket { get; set; }
        public string TipoDeMovimentacao { get; set; }
        public string NomeDoMotorista { get; set; }
        public string PrimeiraPlaca { get; set; }
        public string SegundaPlaca { get; set; }
        public DateTime DataEHoraDaEntrada { get; set; }
        public DateTime? DataEHoraDaSaida { get; set; }
        public decimal PesoNaEntrada { get; set; }
        public decimal? PesoNaSaida { get; set; }
        public decimal? PesoLiquido { get; set; }
        public DateTime? DataEHoraDaEmissaoDoTicket { get; set; }
        public DateTime? DataEHoraDoCancelamento { get; set; }
        public int? IdItemDeEstoque { get; set; }
        public int? IdLavoura { get; set; }
        public string Observacoes { get; set; }
        public decimal PesoVinculadoEntrada { get; set; }
        public decimal PesoVinculadoSaida { get; set; }
        public int NumeroDeDocumentosVinculados { get; set; }

        /// <summary>
        /// How a weighing is named to the user, for example "Ticket 42 - 10/03/2026 - 25.000 kg";
        /// the weight part is left out while there is no net weight.
        /// </summary>
        public string Descricao => string.Format("Ticket {0} - {1:dd/MM/yyyy}", NumeroDoTicket, DataEHoraDaEntrada)
                                   + (PesoLiquido.HasValue ? string.Format(" - {0:#,##0} kg", PesoLiquido.Value) : string.Empty);
    }
}
