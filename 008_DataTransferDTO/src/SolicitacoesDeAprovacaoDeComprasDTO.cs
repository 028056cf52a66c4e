using System.Collections.Generic;

namespace DataTransfer.DTO
{
    /// <summary>
    /// The users asked by e-mail to pre-approve a purchase requisition.
    /// </summary>
    public class SolicitacaoDePreAprovacaoDeRequisicaoDeCompraDTO
    {
        public int IdRequisicao { get; set; }
        public List<int> IdsUsuariosDeDestino { get; set; } = new List<int>();
    }

    /// <summary>
    /// The users asked by e-mail to approve a purchase requisition.
    /// </summary>
    public class SolicitacaoDeAprovacaoDeRequisicaoDeCompraDTO
    {
        public int IdRequisicao { get; set; }
        public List<int> IdsUsuariosDeDestino { get; set; } = new List<int>();
    }

    /// <summary>
    /// The users asked by e-mail to approve a purchase order.
    /// </summary>
    public class SolicitacaoDeAprovacaoDeOrdemDeCompraDTO
    {
        public int IdOrdem { get; set; }
        public List<int> IdsUsuariosDeDestino { get; set; } = new List<int>();
    }
}
