/*
 * Finds the latest recorded transaction for a screen and action: rows matching both are sorted
 * newest first by DataEHora, and the first is projected into a business object, or null when none
 * match.
 */
using System.Linq;
using DataAccess.Entity;
using Domain.Administracao;
using Domain.interfaces;

namespace DataAccess.Repository
{
    public class TransacaoRealizadaRepository : RepositoryBase, ITransacaoRealizadaRepository
    {
        public TransacaoRealizadaBO ConsultaUltimaTransacao(string tela, string acao)
        {
            // When two rows share the latest DataEHora, the database decides which one comes back.
            return Db.GetTable<TransacaoRealizadaEntity>()
                     .Where(t => t.Tela == tela && t.Acao == acao)
                     .OrderByDescending(t => t.DataEHora)
                     .Select(t => new TransacaoRealizadaBO
                     {
                         Id = t.Id,
                         DataEHora = t.DataEHora,
                         IdUsuario = t.IdUsuario,
                         Tela = t.Tela,
                         Acao = t.Acao,
                         IdOrigem = t.IdOrigem
                     })
                     .FirstOrDefault();
        }
    }
}
