using System.Collections.Generic;

namespace DataTransfer.Requests
{
    /// <summary>
    /// The supplier's own codes (Valores) of one class (for example its product codes) whose
    /// equivalents in our registers are wanted.
    /// </summary>
    public class EquivalenciasDeFornecedorPorClasseEValorRequest
    {
        public int IdFornecedor { get; set; }
        public string Classe { get; set; }
        public List<string> Valores { get; set; } = new List<string>();
    }
}
