using DataTransfer.DTO;
using Domain.interfaces;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Domain.Packing
{
    public class PoliticaDePremiacaoEmbaladeirasBO : BasicBO
    {
        public DateTime DataInicial { get; set; }
        public DateTime DataFinal { get; set; }
        public List<FaixaDePremiacaoBO> FaixasDePremiacao { get; } = new List<FaixaDePremiacaoBO>();

        /// <summary>
        /// Bands are ordered by starting kg first, so index 0 is the lowest band. Only a policy
        /// with exactly three bands and a positive target below the second band's start is scaled;
        /// any other case returns the sorted bands unchanged.
        /// </summary>
        public List<FaixaDePremiacaoBO> FaixasParaAMeta(decimal metaKg)
        {
            var faixas = FaixasDePremiacao.OrderBy(faixa => faixa.ProducaoInicialKg).ToList();

            // Builds new band objects so the stored bands keep their own limits; only the kg
            // limits are scaled, while the prize per kg is copied as is.
            List<FaixaDePremiacaoBO> ReduzProporcionalmente(IEnumerable<FaixaDePremiacaoBO> faixasSemIncentivo, decimal proporcao)
            {
                return faixasSemIncentivo.Select(faixa => new FaixaDePremiacaoBO()
                {
                    IdPolitica = faixa.IdPolitica,
                    ProducaoInicialKg = faixa.ProducaoInicialKg * proporcao,
                    ProducaoFinalKg = faixa.ProducaoFinalKg * proporcao,
                    ValorPremioPorKg = faixa.ValorPremioPorKg
                })
                .ToList();
            }

            // The lowest band is dropped and the rest are scaled by target over the second band's
            // start. Example: target 800, second band starting at 1000, gives 0.8, so a 1000–1500
            // band becomes 800–1200.
            return (faixas.Count == 3 && metaKg > 0 && metaKg < faixas[1].ProducaoInicialKg) ?
                ReduzProporcionalmente(faixas.Skip(1), metaKg / faixas[1].ProducaoInicialKg) :
                faixas;
        }

        public class FaixaDePremiacaoBO : BasicBO
        {
            public int IdPolitica { get; set; }
            public decimal ProducaoInicialKg { get; set; }
            public decimal ProducaoFinalKg { get; set; }
            public decimal ValorPremioPorKg { get; set; }
        }
    }
}
