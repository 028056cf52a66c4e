using System;
using Constants.VO;
using DataTransfer.DTO;
using Newtonsoft.Json;

namespace Domain.Administracao
{
    /// <summary>
    /// Builds the approval requests the services file: pending, asked now by the session's user,
    /// for one document (IdOrigem), with the operation's data as JSON.
    /// </summary>
    public class AprovacaoBuilder
    {
        private static AprovacaoBO solicitacao(OperacaoAAprovarVO operacao, int? idEmpresa, int idUsuario, int idOrigem, object dados)
        {
            return new AprovacaoBO
            {
                CodigoDaOperacao = operacao.Codigo,
                IdOrigem = idOrigem == 0 ? (int?)null : idOrigem,
                IdEmpresa = idEmpresa,
                IdUsuarioSolicitante = idUsuario,
                DataDaSolicitacao = DateTime.Now,
                CodigoDaSituacao = SituacaoDeAprovacaoVO.Pendente,
                Dados = JsonConvert.SerializeObject(dados)
            };
        }

        /// <summary>A change of the instalments of a sale note, applied once approved.</summary>
        public AprovacaoBO GeraAlteracaoDeDuplicatasDeNFDeVenda(int idEmpresa, int idUsuario, AlteracaoDeDuplicatasDTO alteracao)
        {
            if (alteracao.DuplicatasPropostas == null || alteracao.DuplicatasPropostas.Count == 0)
                throw new Exception("Nenhuma parcela proposta!");
            return solicitacao(OperacaoAAprovarVO.AlteracaoDeDuplicatasDeNFDeVenda, idEmpresa, idUsuario, alteracao.IdOrigem, alteracao);
        }

        /// <summary>A sale to a client in default, allowed once approved.</summary>
        public AprovacaoBO GeraSolicitacaoDeVendaAInadimplente(int idUsuario, VendaAInadimplenteDTO venda)
        {
            if (venda.IdCliente == 0)
                throw new Exception("Cliente não informado!");
            return solicitacao(OperacaoAAprovarVO.VendaAInadimplente, venda.IdEmpresa == 0 ? (int?)null : venda.IdEmpresa, idUsuario, venda.IdOrigem, venda);
        }

        /// <summary>A service measurement above the contracted one, accepted once approved.</summary>
        public AprovacaoBO GeraMedicaoAcimaDaContratada(int idEmpresa, int idUsuario, int idMedicao, MedicaoDeServicoDTO medicao)
        {
            return solicitacao(OperacaoAAprovarVO.MedicaoAcimaDaContratada, idEmpresa, idUsuario, idMedicao, medicao);
        }
    }
}
