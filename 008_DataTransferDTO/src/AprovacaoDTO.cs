using System;
using Constants.VO;

namespace DataTransfer.DTO
{
    /// <summary>
    /// A request for approval of an operation (CodigoDaOperacao, see OperacaoAAprovarVO) about one
    /// record (IdOrigem), with its data as JSON, and its decision (CodigoDaSituacao, see
    /// SituacaoDeAprovacaoVO).
    /// </summary>
    public class AprovacaoDTO
    {
        public int Id { get; set; }
        public int CodigoDaOperacao { get; set; }
        public string DescricaoDaOperacao { get; set; }
        public int? IdOrigem { get; set; }
        public int? IdEmpresa { get; set; }
        public string Dados { get; set; }
        public int CodigoDaSituacao { get; set; }
        public DateTime DataDaSolicitacao { get; set; }
        public DateTime? DataDaAvaliacao { get; set; }
        public UsuarioDTO UsuarioSolicitante { get; set; }
        public UsuarioDTO UsuarioAvaliador { get; set; }
        public byte[] TimeStamp { get; set; }

        public string Situacao => SituacaoDeAprovacaoVO.Descricao(CodigoDaSituacao);
        public bool IsPendente => CodigoDaSituacao == SituacaoDeAprovacaoVO.Pendente;
        public bool IsAprovada => CodigoDaSituacao == SituacaoDeAprovacaoVO.Aprovada;
        public bool IsIndeferida => CodigoDaSituacao == SituacaoDeAprovacaoVO.Indeferida;
        public bool IsCancelada => CodigoDaSituacao == SituacaoDeAprovacaoVO.Cancelada;
    }
}
