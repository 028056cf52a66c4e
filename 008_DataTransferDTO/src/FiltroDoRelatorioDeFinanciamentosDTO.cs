using System.Collections.Generic;

namespace DataTransfer.DTO
{
    /// <summary>
    /// Which financing instalments the report lists: of the given companies and lenders (or any)
    /// falling due in the period; the names say in words what was chosen.
    /// </summary>
    public class FiltroDoRelatorioDeFinanciamentosDTO
    {
        public List<int> IdsEmpresas { get; set; }
        public List<int> IdsFornecedores { get; set; }
        public bool IsIncluirQualquerEmpresa { get; set; }
        public bool IsIncluirQualquerFornecedor { get; set; }
        public string NomesDasEmpresas { get; set; }
        public string NomesDosFornecedores { get; set; }
        public BasicPeriodoDTO PeriodoDeVencimento { get; set; }
    }
}
