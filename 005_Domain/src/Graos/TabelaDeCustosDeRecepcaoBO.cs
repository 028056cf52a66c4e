using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using DataTransfer.DTO;

namespace Domain.Graos
{
    /// <summary>
    /// Reception cost table of a stock item. Each band holds, up to a moisture percentage, the
    /// cost per tonne charged in money and the percentage of product retained when charged in
    /// product; the band of a load is the lowest one at or above its moisture.
    /// </summary>
    public class TabelaDeCustosDeRecepcaoBO : BasicBO
    {
        public string Nome { get; set; }
        public int IdItemDeEstoque { get; set; }
        public bool Ativa { get; set; }
        public List<FaixaBO> Faixas { get; } = new List<FaixaBO>();

        /// <summary>
        /// Copies the DTO and rebuilds the bands from it, so bands left out of the DTO are dropped.
        /// </summary>
        public void Atualiza(TabelaDeCustosDeRecepcaoDTO tabelaDTO)
        {
            this.Nome = tabelaDTO.Nome;
            this.IdItemDeEstoque = tabelaDTO.IdItemDeEstoque;
            this.Ativa = tabelaDTO.Ativa;
            this.TimeStamp = tabelaDTO.TimeStamp;
            this.Faixas.Clear();
            foreach (var faixa in tabelaDTO.Faixas ?? new List<TabelaDeCustosDeRecepcaoDTO.Faixa>())
            {
                this.Faixas.Add(new FaixaBO
                {
                    Id = faixa.Id,
                    IdTabela = this.Id,
                    Umidade = faixa.Umidade,
                    CustoPorTonelada = faixa.CustoPorTonelada,
                    PercDeRetencao = faixa.PercDeRetencao
                });
            }
        }

        /// <summary>
        /// Throws one exception listing every error, one per line. Two bands with the same
        /// moisture would leave the band of a load undecided, so they are refused.
        /// </summary>
        public void Valida()
        {
            StringBuilder erros = new StringBuilder();
            if (string.IsNullOrWhiteSpace(this.Nome))
                erros.AppendLine("Nome da tabela não informado!");
            if (this.IdItemDeEstoque == 0)
                erros.AppendLine("Produto da tabela não informado!");
            if (!this.Faixas.Any())
                erros.AppendLine("Nenhuma faixa de umidade informada!");
            foreach (decimal umidade in this.Faixas.GroupBy(f => f.Umidade).Where(g => g.Count() > 1).Select(g => g.Key))
                erros.AppendLine(string.Format("Faixa de umidade {0} informada mais de uma vez!", umidade));
            foreach (FaixaBO faixa in this.Faixas)
            {
                if (faixa.Umidade < 0m || faixa.Umidade > 100m)
                    erros.AppendLine(string.Format("Umidade {0} inválida!", faixa.Umidade));
                if (faixa.CustoPorTonelada < 0m)
                    erros.AppendLine(string.Format("Custo por tonelada da faixa de umidade {0} inválido!", faixa.Umidade));
                if (faixa.PercDeRetencao < 0m || faixa.PercDeRetencao > 100m)
                    erros.AppendLine(string.Format("Percentagem de retenção da faixa de umidade {0} inválida!", faixa.Umidade));
            }
            if (erros.Length > 0) throw new Exception(erros.ToString());
        }

        public class FaixaBO : BasicBO
        {
            public int IdTabela { get; set; }
            public decimal Umidade { get; set; }
            public decimal CustoPorTonelada { get; set; }
            public decimal PercDeRetencao { get; set; }
        }
    }
}
