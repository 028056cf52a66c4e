using System.Collections.Generic;
using Domain.Administracao;

namespace Domain.interfaces
{
    public interface IAprovacaoRepository
    {
        /// <summary>
        /// Returns null when no approval has this id.
        /// </summary>
        AprovacaoBO ConsultaAprovacao(int idAprovacao);

        /// <summary>
        /// Id 0 inserts; any other Id must exist.
        /// </summary>
        void SalvaAprovacao(AprovacaoBO aprovacao);

        void IncluiAprovacao(AprovacaoBO aprovacao);

        /// <summary>
        /// The pending approvals of the operation about the record.
        /// </summary>
        List<AprovacaoBO> ListaAprovacoesPendentes(int codigoDaOperacao, int idOrigem);
    }
}
