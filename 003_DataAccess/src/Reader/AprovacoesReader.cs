/*
 * Lists approvals by stacking optional Where clauses on AprovacaoReader.QueryAprovacoes. It then
 * fetches the rows and describes each one in memory through AprovacaoReader.descreve.
 */
using System.Linq;
using DataTransfer.DTO;

namespace DataAccess.Reader
{
    public class AprovacoesReader : BasicReader
    {
        /// <summary>
        /// The approvals the filter selects (each criterion optional; the dates bound the day of
        /// the request), newest request first.
        /// </summary>
        public AprovacoesDTO ListaAprovacoes(FiltroDeAprovacoesDTO filtro)
        {
            var query = new AprovacaoReader().QueryAprovacoes;
            if (filtro.CodigoDaOperacao.HasValue)
                query = query.Where(a => a.CodigoDaOperacao == filtro.CodigoDaOperacao.Value);
            if (filtro.CodigoDaSituacao.HasValue)
                query = query.Where(a => a.CodigoDaSituacao == filtro.CodigoDaSituacao.Value);
            if (filtro.IdEmpresa.HasValue)
                query = query.Where(a => a.IdEmpresa == filtro.IdEmpresa.Value);
            if (filtro.DataInicial.HasValue)
                query = query.Where(a => a.DataDaSolicitacao >= filtro.DataInicial.Value.Date);
            // The end date becomes an exclusive bound at the next midnight. DataFinal on the 10th
            // at 15:30 becomes "before the 11th at 00:00", so the whole 10th is included.
            if (filtro.DataFinal.HasValue)
                query = query.Where(a => a.DataDaSolicitacao < filtro.DataFinal.Value.Date.AddDays(1));
            return new AprovacoesDTO
            {
                Aprovacoes = query.OrderByDescending(a => a.DataDaSolicitacao).ThenByDescending(a => a.Id).ToList().Select(AprovacaoReader.descreve).ToList()
            };
        }
    }
}
