/*
 * Reads the audit trail of records. A shared projection of transaction rows feeds two lookups: one
 * for a single screen and origin id, and one for many pairs at once.
 */
using System.Collections.Generic;
using System.Linq;
using DataAccess.Entity;
using DataTransfer.DTO;

namespace DataAccess.Reader
{
    public class TransacoesRealizadasReader : BasicReader
    {
        private IQueryable<TransacoesRealizadasDTO.Transacao> QueryTransacoes
        {
            get
            {
                return Db.GetTable<TransacaoRealizadaEntity>().Cast<TransacaoRealizadaEntity>().Select(t => new TransacoesRealizadasDTO.Transacao
                {
                    Id = t.Id,
                    DataEHora = t.DataEHora,
                    NomeDoUsuario = t.NomeDoUsuario,
                    Tela = t.Tela,
                    Acao = t.Acao,
                    IdOrigem = t.IdOrigem,
                    Parametros = t.Parametros,
                    NomeDoComputadorCliente = t.NomeDoComputadorCliente,
                    EnderecoIpDoComputadorCliente = t.EnderecoIpDoComputadorCliente
                });
            }
        }

        /// <summary>
        /// The audit trail of one record of the screen, newest first.
        /// </summary>
        public TransacoesRealizadasDTO ListaTransacoes(string tela, int idOrigem)
        {
            // Ties on timestamp are broken by id, highest id first.
            return new TransacoesRealizadasDTO
            {
                Transacoes = QueryTransacoes.Where(t => t.Tela == tela && t.IdOrigem == idOrigem).OrderByDescending(t => t.DataEHora).ThenByDescending(t => t.Id).ToList()
            };
        }

        /// <summary>
        /// The audit trails of several records (each of its own screen) together, newest first.
        /// </summary>
        public TransacoesRealizadasDTO ListaTransacoes(List<FiltroDeOrigemDeTransacaoRealizadaDTO> filtros)
        {
            var transacoes = new List<TransacoesRealizadasDTO.Transacao>();
            // Filters are grouped by screen, so each screen costs one query with an IN list of its
            // distinct ids; (A,1), (A,2) and (B,1) run two queries. An empty filter list gives an
            // empty result.
            foreach (var tela in filtros.GroupBy(f => f.Tela))
            {
                var ids = tela.Select(f => f.IdOrigem).Distinct().ToList();
                transacoes.AddRange(QueryTransacoes.Where(t => t.Tela == tela.Key && ids.Contains(t.IdOrigem)).ToList());
            }
            // The separate queries come back with no order between them, so the merged list is
            // sorted in memory the same way as the single lookup.
            return new TransacoesRealizadasDTO { Transacoes = transacoes.OrderByDescending(t => t.DataEHora).ThenByDescending(t => t.Id).ToList() };
        }
    }
}
