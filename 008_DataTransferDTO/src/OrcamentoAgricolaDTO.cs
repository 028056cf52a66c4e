using System.Collections.Generic;

namespace DataTransfer.DTO
{
    /// <summary>
    /// The variable-cost budget of a version: per field (lavoura) and accounting account, the
    /// total cost and the cost per unit of area, with the totals of each field and of the version.
    /// </summary>
    public class OrcamentoAgricolaDTO
    {
        public int IdVersao { get; set; }
        public int IdAnoAgricola { get; set; }
        public string Safra { get; set; }
        public List<LavouraDTO> Lavouras { get; set; }
        public decimal CustoTotal { get; set; }

        public class LavouraDTO
        {
            public int IdLavoura { get; set; }
            public string Descricao { get; set; }
            public decimal Area { get; set; }
            public List<ContaDTO> Contas { get; set; }
            public decimal CustoTotal { get; set; }
            public decimal CustoPorUnidadeDeArea { get; set; }
        }

        public class ContaDTO
        {
            public int IdContaContabil { get; set; }
            public string NomeDaConta { get; set; }
            public decimal CustoTotal { get; set; }
            public decimal CustoPorUnidadeDeArea { get; set; }
        }
    }
}
