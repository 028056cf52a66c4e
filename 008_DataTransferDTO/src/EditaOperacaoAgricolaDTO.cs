using System.Collections.Generic;

namespace DataTransfer.DTO
{
    /// <summary>
    /// The field operation edit form: the operation, and the units of measure and the service
    /// accounts it may choose from.
    /// </summary>
    public class EditaOperacaoAgricolaDTO
    {
        public OperacaoDTO Operacao { get; set; }
        public List<UnidadeDTO> Unidades { get; set; }
        public List<ContaDTO> Contas { get; set; }

        public class OperacaoDTO
        {
            public int IdOperacao { get; set; }
            public string Nome { get; set; }
            public int IdUnidade { get; set; }
            public bool Ativa { get; set; }
        }

        public class UnidadeDTO
        {
            public int IdUnidade { get; set; }
            public string Nome { get; set; }
        }

        public class ContaDTO
        {
            public int IdConta { get; set; }
            public string Nome { get; set; }
        }
    }
}
