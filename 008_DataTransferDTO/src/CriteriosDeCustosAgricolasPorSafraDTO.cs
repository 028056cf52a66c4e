/*
 * Carries the cost-report criteria for a crop season as plain strings and one flag, with helpers
 * to copy them onto another instance or duplicate them.
 */
namespace DataTransfer.DTO
{
    public class CriteriosDeCustosAgricolasPorSafraDTO
    {    
        public string Ordem { get; set; }

        public string CriterioDeApuracao { get; set; }

        public string CriterioDeCalculoDaProducao { get; set; }

        public string Hierarquia { get; set; }

        public string Metrica { get; set; }

        public bool IncluirContasSemMovimentacao { get; set; }

        /// <summary>
        /// Exact, case-sensitive string match; null or any other wording gives false.
        /// </summary>
        public bool IsProducaoEstimada { get { return CriterioDeCalculoDaProducao == "Produção estimada"; } }

        /// <summary>
        /// Copies all five settable strings and the flag; IsProducaoEstimada follows automatically
        /// since it is derived. Either argument being null throws NullReferenceException.
        /// </summary>
        public static void Copia(CriteriosDeCustosAgricolasPorSafraDTO origem, CriteriosDeCustosAgricolasPorSafraDTO destino)
        {            
            destino.CriterioDeApuracao = origem.CriterioDeApuracao;
            destino.Ordem = origem.Ordem;
            destino.CriterioDeCalculoDaProducao = origem.CriterioDeCalculoDaProducao;
            destino.Hierarquia = origem.Hierarquia;
            destino.Metrica = origem.Metrica;
            destino.IncluirContasSemMovimentacao = origem.IncluirContasSemMovimentacao;
        }

        public CriteriosDeCustosAgricolasPorSafraDTO Clona()
        {
            // Strings are immutable, so the clone can be edited without affecting this instance.
            var clone = new CriteriosDeCustosAgricolasPorSafraDTO();
            Copia(this, clone);
            return clone;
        }
    }
}
