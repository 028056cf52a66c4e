using System.ComponentModel;

namespace DataTransfer.DTO
{
    /// <summary>
    /// The field operations, as their list shows them.
    /// </summary>
    public class OperacoesAgricolasDTO
    {
        public BindingList<OperacaoDTO> Operacoes { get; set; }

        public class OperacaoDTO
        {
            public int IdOperacao { get; set; }
            public string NomeDaOperacao { get; set; }

            /// <summary>"Ativa" or "Inativa".</summary>
            public string DescricaoDaSituacao { get; set; }
            public bool Ativa { get; set; }
        }
    }
}
