using System;
using System.Collections.Generic;
using System.Linq;

namespace DataTransfer.DTO
{
    /// <summary>
    /// The delivery confirmation report: one line per item of the sale notes asked for, with the
    /// delivery that confirmed it (if any), how the note's item is split among grain sale
    /// contracts (RateioDaNota) or how its delivery was allocated to them (Apropriacoes), and the
    /// fatura that billed it; under a contract filter, also the returns of that contract's grain.
    /// </summary>
    public class ConfirmacoesDeEntregaDTO
    {
        public List<Confirmacao> Confirmacoes { get; set; } = new List<Confirmacao>();
        public List<Devolucao> Devolucoes { get; set; } = new List<Devolucao>();

        public class Confirmacao
        {
            public int IdNota { get; set; }
            public string NumeroNotaFiscal { get; set; }
            public string SerieNotaFiscal { get; set; }
            public int IdEmpresa { get; set; }
            public int IdCliente { get; set; }
            public int IdInscricaoEstadual { get; set; }
            public DateTime DataDeSaida { get; set; }
            public int IdItemDeNota { get; set; }
            public string Especificacoes { get; set; }
            public decimal QuantidadeDaNota { get; set; }
            public int? IdItemDeConfirmacao { get; set; }
            public DateTime? DataDaEntrega { get; set; }
            public decimal? QuantidadeConfirmada { get; set; }
            public int? IdFatura { get; set; }
            public List<RateioPorContrato> RateioDaNota { get; set; }
            public List<ApropriacaoPorContrato> Apropriacoes { get; set; }
        }

        /// <summary>The share of a note's item sold under a contract.</summary>
        public class RateioPorContrato
        {
            public int IdItemDeNota { get; set; }
            public int IdContrato { get; set; }
            public string NumeroDoContrato { get; set; }
            public string NumeroDoContratoDoCliente { get; set; }
            public string CriterioDePesoEClassificacao { get; set; }
            public decimal Quantidade { get; set; }
            public decimal ValorLiquido { get; set; }
            public int? IdFatura { get; set; }
        }

        /// <summary>The share of a delivery allocated to a contract.</summary>
        public class ApropriacaoPorContrato
        {
            public int IdItemDeConfirmacaoDeEntrega { get; set; }
            public int IdContrato { get; set; }
            public string NumeroDoContrato { get; set; }
            public decimal Quantidade { get; set; }
        }

        /// <summary>A return note of a contract's grain and the sale notes it returns from.</summary>
        public class Devolucao
        {
            public int IdNota { get; set; }
            public string NumeroNotaFiscal { get; set; }
            public DateTime DataDeEmissao { get; set; }
            public int IdContrato { get; set; }
            public decimal Quantidade { get; set; }
            public decimal ValorLiquido { get; set; }
            public List<ParteDeNotaDeSaida> PartesPorNotaDeSaida { get; set; } = new List<ParteDeNotaDeSaida>();
            public int? IdFatura { get; set; }
        }

        public class ParteDeNotaDeSaida
        {
            public int IdNotaDeSaida { get; set; }
            public string ChaveDeAcesso { get; set; }
        }

        /// <summary>
        /// Keeps only the returns of the contracts the listed notes were sold or delivered under,
        /// and orders the lines by exit date, note and item.
        /// </summary>
        public void Normaliza()
        {
            var contratos = new HashSet<int>(Confirmacoes.SelectMany(c => (c.RateioDaNota ?? new List<RateioPorContrato>()).Select(r => r.IdContrato)
                .Concat((c.Apropriacoes ?? new List<ApropriacaoPorContrato>()).Select(a => a.IdContrato))));
            Devolucoes = Devolucoes.Where(d => contratos.Contains(d.IdContrato)).OrderBy(d => d.DataDeEmissao).ThenBy(d => d.IdNota).ToList();
            Confirmacoes = Confirmacoes.OrderBy(c => c.DataDeSaida).ThenBy(c => c.IdNota).ThenBy(c => c.IdItemDeNota).ToList();
        }
    }
}
