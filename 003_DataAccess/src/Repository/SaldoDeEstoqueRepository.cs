/*
 * Works out stock balances from the movement table by grouping movements and adding up signed
 * quantities and values, either per location and item or per location, item and lot. The two query
 * builders return IQueryable, so the filter each public method adds becomes part of the same SQL
 * query. Results are then materialised, and comCustoMedio sets the average cost in memory. Valida
 * reads the balance of each location, item and lot named by the given movements, and gathers every
 * shortfall into a single exception.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using DataAccess.Entity;
using DataTransfer.DTO;
using Domain.entity;
using Domain.Estoques;
using Domain.interfaces;

namespace DataAccess.Repository
{
    /// <summary>
    /// Current stock balances, summed from the movements: an ENTRADA adds its quantity and value,
    /// a SAIDA takes them away.
    /// </summary>
    public class SaldoDeEstoqueRepository : RepositoryBase, ISaldoDeEstoqueRepository
    {
        /// <summary>
        /// Movements with a null lot form one group of their own, which is the stock kept without
        /// lot.
        /// </summary>
        private IQueryable<SaldoDeEstoqueDTO> QuerySaldosPorLote(IQueryable<MovimentoDeEstoque> movimentos)
        {
            // Any Natureza other than "ENTRADA" subtracts. For example, ENTRADA 10 and SAIDA 4 for
            // one key give Quantidade 6, and values net the same way.
            return movimentos
                .GroupBy(m => new { m.IdLocal, m.IdItem, m.IdLote })
                .Select(g => new SaldoDeEstoqueDTO
                {
                    IdLocal = g.Key.IdLocal,
                    IdItem = g.Key.IdItem,
                    IdLote = g.Key.IdLote,
                    Quantidade = g.Sum(m => m.Natureza == "ENTRADA" ? m.Quantidade : -m.Quantidade),
                    Valor = g.Sum(m => m.Natureza == "ENTRADA" ? m.Valor : -m.Valor)
                });
        }

        /// <summary>
        /// Lots are left out of the key, so all lots of an item at a location add up to one
        /// balance, and IdLote stays unset.
        /// </summary>
        private IQueryable<SaldoDeEstoqueDTO> QuerySaldos(IQueryable<MovimentoDeEstoque> movimentos)
        {
            return movimentos
                .GroupBy(m => new { m.IdLocal, m.IdItem })
                .Select(g => new SaldoDeEstoqueDTO
                {
                    IdLocal = g.Key.IdLocal,
                    IdItem = g.Key.IdItem,
                    Quantidade = g.Sum(m => m.Natureza == "ENTRADA" ? m.Quantidade : -m.Quantidade),
                    Valor = g.Sum(m => m.Natureza == "ENTRADA" ? m.Valor : -m.Valor)
                });
        }

        /// <summary>
        /// Mutates and returns the same instance, so it can be used in Select. For example, Valor
        /// 100 and Quantidade 3 give 33.3333. A zero quantity gives 0 instead of dividing by zero.
        /// </summary>
        private static SaldoDeEstoqueDTO comCustoMedio(SaldoDeEstoqueDTO saldo)
        {
            saldo.CustoMedio = saldo.Quantidade == 0M ? 0M : Math.Round(saldo.Valor / saldo.Quantidade, 4);
            return saldo;
        }

        public SaldoDeEstoqueDTO ConsultaSaldoAtual(int idLocal, int idItem)
        {
            var saldo = QuerySaldos(Db.GetTable<MovimentoDeEstoque>().Where(m => m.IdLocal == idLocal && m.IdItem == idItem)).FirstOrDefault();
            // A location and item with no movements gives null, not a zero balance.
            return saldo == null ? null : comCustoMedio(saldo);
        }

        /// <summary>
        /// The same balance as ConsultaSaldoAtual, for callers that hold a repository of their own
        /// rather than a Repositorio (the storage costs' technical losses).
        /// </summary>
        public SaldoDeEstoqueDTO ConsultaSaldoAtualDTO(int idLocal, int idItem)
        {
            return ConsultaSaldoAtual(idLocal, idItem);
        }

        public List<SaldoDeEstoqueDTO> ListaSaldosAtuaisDoLocal(int idLocal, List<int> idsItens)
        {
            // ToList comes first because comCustoMedio cannot be translated to SQL. Items with no
            // movements at the location are absent from the result.
            return QuerySaldos(Db.GetTable<MovimentoDeEstoque>().Where(m => m.IdLocal == idLocal && idsItens.Contains(m.IdItem)))
                   .ToList()
                   .Select(comCustoMedio)
                   .ToList();
        }

        public List<SaldoDeEstoqueDTO> ListaSaldosNegativos()
        {
            // The negative filter and the ordering run in memory, and null lots sort first. These
            // balances get no average cost.
            return QuerySaldosPorLote(Db.GetTable<MovimentoDeEstoque>())
                   .ToList()
                   .Where(s => s.Quantidade < 0)
                   .OrderBy(s => s.IdLocal).ThenBy(s => s.IdItem).ThenBy(s => s.IdLote)
                   .ToList();
        }

        /// <summary>
        /// Balances of the items at the locations, one per lot, keyed by location, item and lot
        /// number (null for the stock kept without lot).
        /// </summary>
        public Dictionary<SaldoDeEstoqueDTO.ChaveLocalItem, SaldoDeEstoqueDTO> ListaSaldosAtuais(List<int> idsLocais, List<int> idsItens)
        {
            var saldos = QuerySaldosPorLote(Db.GetTable<MovimentoDeEstoque>().Where(m => idsLocais.Contains(m.IdLocal) && idsItens.Contains(m.IdItem))).ToList();
            // Distinct lot ids let all lot numbers be read in one query, which is skipped when no
            // balance has a lot.
            var idsLotes = saldos.Where(s => s.IdLote.HasValue).Select(s => s.IdLote.Value).Distinct().ToList();
            var numeros = idsLotes.Count == 0
                ? new Dictionary<int, string>()
                : Db.GetTable<LoteDeEstoqueEntity>().Where(l => idsLotes.Contains(l.Id)).ToDictionary(l => l.Id, l => l.Numero);
            foreach (var saldo in saldos)
            {
                // A lot id with no lot row gets a null number, the same as stock without lot.
                saldo.NumeroDoLote = saldo.IdLote.HasValue && numeros.ContainsKey(saldo.IdLote.Value) ? numeros[saldo.IdLote.Value] : null;
                comCustoMedio(saldo);
            }
            return saldos.ToDictionary(s => new SaldoDeEstoqueDTO.ChaveLocalItem(s.IdLocal, s.IdItem, s.NumeroDoLote));
        }

        public void Valida(MovimentoDeEstoqueBO movimento)
        {
            // A single movement goes through the batch check, so both overloads give the same
            // messages.
            Valida(new[] { movimento });
        }

        public void Valida(IEnumerable<MovimentoDeEstoqueBO> movimentos)
        {
            var mensagens = new StringBuilder();
            // One check per location, item and lot, however many movements touched it.
            foreach (var chave in movimentos.Select(m => new { m.IdLocal, m.IdItem, m.IdLote }).Distinct())
            {
                // This query runs twice: once for the item total, and once narrowed to the lot.
                var doItem = Db.GetTable<MovimentoDeEstoque>().Where(m => m.IdLocal == chave.IdLocal && m.IdItem == chave.IdItem);
                var saldo = QuerySaldos(doItem).FirstOrDefault();
                // Null means the key has no movements at all, which is not an error.
                if (saldo != null && saldo.Quantidade < 0)
                {
                    mensagens.AppendLine($"Saldo insuficiente do item {nomeDoItem(chave.IdItem)} no local {nomeDoLocal(chave.IdLocal)}! Saldo resultante: {saldo.Quantidade}");
                    // A negative item total skips the lot check, so each key gives at most one
                    // message.
                    continue;
                }
                if (chave.IdLote == null)
                {
                    continue;
                }
                var saldoDoLote = QuerySaldos(doItem.Where(m => m.IdLote == chave.IdLote)).FirstOrDefault();
                if (saldoDoLote != null && saldoDoLote.Quantidade < 0)
                {
                    // The lot number is read only when a message needs it; it is null when the lot
                    // row is missing.
                    var numero = Db.GetTable<LoteDeEstoqueEntity>().Where(l => l.Id == chave.IdLote.Value).Select(l => l.Numero).FirstOrDefault();
                    mensagens.AppendLine($"Saldo insuficiente do lote {numero} do item {nomeDoItem(chave.IdItem)} no local {nomeDoLocal(chave.IdLocal)}! Saldo resultante: {saldoDoLote.Quantidade}");
                }
            }
            if (mensagens.Length > 0)
            {
                // TrimEnd drops the line break left by the last AppendLine.
                throw new Exception(mensagens.ToString().TrimEnd());
            }

            // Each call runs its own query; an item or location with no row is named by its id.
            string nomeDoItem(int idItem) => Db.GetTable<ItemDeEstoqueEntity>().Where(i => i.Id == idItem).Select(i => i.Nome).FirstOrDefault() ?? idItem.ToString();

            string nomeDoLocal(int idLocal) => Db.GetTable<LocalDeArmazenagemEntity>().Where(l => l.Id == idLocal).Select(l => l.Nome).FirstOrDefault() ?? idLocal.ToString();
        }
    }
}
