/*
 * Builds the approvals query joined to their requesting and evaluating users, then adds the
 * operation description in memory. QueryAprovacoes is internal so AprovacoesReader can stack its
 * own filters on it. Each public lookup here narrows that query and fetches at most one row. It
 * passes the result through descreve, which accepts null.
 */
using System.Linq;
using Constants.VO;
using DataAccess.Entity;
using DataTransfer.DTO;

namespace DataAccess.Reader
{
    public class AprovacaoReader : BasicReader
    {
        /// <summary>
        /// The approvals with their requester and evaluator.
        /// </summary>
        internal IQueryable<AprovacaoDTO> QueryAprovacoes
        {
            get
            {
                // Both user joins are left joins: an approval whose requester row is missing still
                // appears, with the requester's Id but a null name. An approval with no evaluator
                // id gets UsuarioAvaliador null rather than an empty user.
                return from aprovacao in Db.GetTable<AprovacaoEntity>().Cast<AprovacaoEntity>()
                       join solicitante in Db.GetTable<UsuarioEntity>().Cast<UsuarioEntity>() on aprovacao.IdUsuarioSolicitante equals solicitante.Id into solicitantes
                       from solicitante in solicitantes.DefaultIfEmpty()
                       join avaliador in Db.GetTable<UsuarioEntity>().Cast<UsuarioEntity>() on aprovacao.IdUsuarioAvaliador equals avaliador.Id into avaliadores
                       from avaliador in avaliadores.DefaultIfEmpty()
                       select new AprovacaoDTO
                       {
                           Id = aprovacao.Id,
                           CodigoDaOperacao = aprovacao.CodigoDaOperacao,
                           IdOrigem = aprovacao.IdOrigem,
                           IdEmpresa = aprovacao.IdEmpresa,
                           Dados = aprovacao.Dados,
                           CodigoDaSituacao = aprovacao.CodigoDaSituacao,
                           DataDaSolicitacao = aprovacao.DataDaSolicitacao,
                           DataDaAvaliacao = aprovacao.DataDaAvaliacao,
                           UsuarioSolicitante = new UsuarioDTO { Id = aprovacao.IdUsuarioSolicitante, Nome = solicitante.Nome },
                           UsuarioAvaliador = aprovacao.IdUsuarioAvaliador == null ? null : new UsuarioDTO { Id = aprovacao.IdUsuarioAvaliador.Value, Nome = avaliador.Nome },
                           TimeStamp = aprovacao.TimeStamp
                       };
            }
        }

        /// <summary>
        /// Works on DTOs already fetched, since the description comes from OperacaoAAprovarVO and
        /// not from the database. It fills the object in place and returns it, so it can be used
        /// directly in a Select. An unknown operation code leaves DescricaoDaOperacao null.
        /// </summary>
        internal static AprovacaoDTO descreve(AprovacaoDTO aprovacao)
        {
            if (aprovacao != null)
                aprovacao.DescricaoDaOperacao = OperacaoAAprovarVO.Operacao(aprovacao.CodigoDaOperacao)?.Descricao;
            return aprovacao;
        }

        /// <summary>
        /// Returns null when no approval has this id.
        /// </summary>
        public AprovacaoDTO ConsultaAprovacao(int idAprovacao)
        {
            return descreve(QueryAprovacoes.Where(a => a.Id == idAprovacao).FirstOrDefault());
        }

        /// <summary>
        /// The latest request of the operation about the record, whatever its situation; null
        /// when there is none.
        /// </summary>
        public AprovacaoDTO ConsultaUltimaAprovacao(int codigoDaOperacao, int idOrigem)
        {
            // Requests with the same request time are ordered by Id, so the higher Id wins the
            // tie.
            return descreve(QueryAprovacoes.Where(a => a.CodigoDaOperacao == codigoDaOperacao && a.IdOrigem == idOrigem)
                                           .OrderByDescending(a => a.DataDaSolicitacao).ThenByDescending(a => a.Id).FirstOrDefault());
        }
    }
}
