using System;
using Constants.VO;
using DataTransfer.DTO;

namespace Domain.Administracao
{
    /// <summary>
    /// A request for approval of an operation (CodigoDaOperacao, see OperacaoAAprovarVO) about one
    /// record (IdOrigem), with the operation's data as JSON (Dados), and its decision: approved,
    /// rejected or cancelled by an evaluator (CodigoDaSituacao, see SituacaoDeAprovacaoVO).
    /// </summary>
    public class AprovacaoBO : BasicBO
    {
        public int CodigoDaOperacao { get; set; }
        public int? IdOrigem { get; set; }
        public int? IdEmpresa { get; set; }
        public int IdUsuarioSolicitante { get; set; }
        public DateTime DataDaSolicitacao { get; set; }
        public int? IdUsuarioAvaliador { get; set; }
        public DateTime? DataDaAvaliacao { get; set; }
        public int CodigoDaSituacao { get; set; }
        public string Dados { get; set; }

        /// <summary>
        /// The requester (Id and Nome), as read with the approval or set when it is requested.
        /// </summary>
        public UsuarioBO UsuarioSolicitante { get; set; }

        public bool IsPendente => CodigoDaSituacao == SituacaoDeAprovacaoVO.Pendente;
        public bool IsAprovada => CodigoDaSituacao == SituacaoDeAprovacaoVO.Aprovada;
        public bool IsIndeferida => CodigoDaSituacao == SituacaoDeAprovacaoVO.Indeferida;
        public bool IsCancelada => CodigoDaSituacao == SituacaoDeAprovacaoVO.Cancelada;

        public bool IsAlteracaoDeVencimentoDeContaAPagar => CodigoDaOperacao == OperacaoAAprovarVO.AlteracaoDeVencimentoDeContaAPagar.Codigo;
        public bool IsAlteracaoDeVencimentoDeContaAReceber => CodigoDaOperacao == OperacaoAAprovarVO.AlteracaoDeVencimentoDeContaAReceber.Codigo;
        public bool IsAlteracaoDeDuplicatasDeFaturaDeVenda => CodigoDaOperacao == OperacaoAAprovarVO.AlteracaoDeDuplicatasDeFaturaDeVenda.Codigo;
        public bool IsAlteracaoDeDuplicatasDeNFDeVenda => CodigoDaOperacao == OperacaoAAprovarVO.AlteracaoDeDuplicatasDeNFDeVenda.Codigo;
        public bool IsAjusteDeEstoque => CodigoDaOperacao == OperacaoAAprovarVO.AjusteDeEstoque.Codigo;
        public bool IsCompraSemOrdem => CodigoDaOperacao == OperacaoAAprovarVO.CompraSemOrdem.Codigo;
        public bool IsMedicaoAcimaDaContratada => CodigoDaOperacao == OperacaoAAprovarVO.MedicaoAcimaDaContratada.Codigo;
        public bool IsPagamentoDeTituloComAcrescimo => CodigoDaOperacao == OperacaoAAprovarVO.PagamentoDeTituloComAcrescimo.Codigo;

        /// <summary>
        /// A new approval (Id 0) is a request of the session's user for the operation, the record
        /// and the data given, and starts pending. An existing one takes the decision: only a
        /// pending approval is decided, once, by the session's user, and it must be approved,
        /// rejected or cancelled. Needs the repository.
        /// </summary>
        public void Atualiza(AprovacaoDTO aprovacaoDTO)
        {
            UsuarioBO usuario = repositorio.Usuarios.ConsultaUsuarioDaSessao();
            if (usuario == null)
                throw new Exception("Cadastro do usuário não encontrado!");
            if (Id == 0)
            {
                if (OperacaoAAprovarVO.Operacao(aprovacaoDTO.CodigoDaOperacao) == null)
                    throw new Exception("Operação a aprovar inválida!");
                CodigoDaOperacao = aprovacaoDTO.CodigoDaOperacao;
                IdOrigem = aprovacaoDTO.IdOrigem;
                IdEmpresa = aprovacaoDTO.IdEmpresa;
                Dados = aprovacaoDTO.Dados;
                IdUsuarioSolicitante = usuario.Id;
                UsuarioSolicitante = usuario;
                DataDaSolicitacao = DateTime.Now;
                CodigoDaSituacao = SituacaoDeAprovacaoVO.Pendente;
                return;
            }
            if (!IsPendente)
                throw new Exception(string.Format("Aprovação já {0}!", SituacaoDeAprovacaoVO.Descricao(CodigoDaSituacao).ToLowerInvariant()));
            if (aprovacaoDTO.CodigoDaSituacao != SituacaoDeAprovacaoVO.Aprovada && aprovacaoDTO.CodigoDaSituacao != SituacaoDeAprovacaoVO.Indeferida
                && aprovacaoDTO.CodigoDaSituacao != SituacaoDeAprovacaoVO.Cancelada)
                throw new Exception("Situação da aprovação inválida!");
            TimeStamp = aprovacaoDTO.TimeStamp ?? TimeStamp;
            CodigoDaSituacao = aprovacaoDTO.CodigoDaSituacao;
            IdUsuarioAvaliador = usuario.Id;
            DataDaAvaliacao = DateTime.Now;
        }
    }
}
