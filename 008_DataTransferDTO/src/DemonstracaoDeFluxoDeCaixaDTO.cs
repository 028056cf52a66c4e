/*
 * Plain result tree for a cash-flow statement: groups that hold accounts, each with a value, plus
 * a total generation value, with no change notification or calculations.
 */
using System.Collections.Generic;

namespace DataTransfer.DTO
{
    public class DemonstracaoDeFluxoDeCaixaDTO
    {
        /// <summary>
        /// Not initialized, so it stays null until assigned.
        /// </summary>
        public List<GrupoDTO> Grupos { get; set; }

        public decimal ValorDaGeracaoDeCaixa { get; set; }

        public class GrupoDTO
        {
            public int Id { get; set; }
            public string Nome { get; set; }
            public decimal Valor { get; set; }
            public List<ContaDTO> Contas { get; set; }
        }

        public class ContaDTO
        {
            public int Id { get; set; }
            public string Nome { get; set; }
            public decimal Valor { get; set; }
        }
    }
}
