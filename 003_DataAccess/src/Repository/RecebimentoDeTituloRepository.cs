/*
 * Loads every receipt of a set of receivables from the unit of work's context in a single query.
 * Each row is projected straight into a business object, and the stored amounts are kept as they
 * are.
 */
using System.Collections.Generic;
using System.Linq;
using DataAccess.Entity;
using Domain.Financeiro;
using Domain.interfaces;

namespace DataAccess.Repository
{
    /// <summary>
    /// The receipts of receivables (read only).
    /// </summary>
    public class RecebimentoDeTituloRepository : RepositoryBase, IRecebimentoDeTituloRepository
    {
        /// <summary>
        /// Every receipt of these receivables, by date.
        /// </summary>
        public List<RecebimentoDeTituloBO> ListaRecebimentosDosTitulos(IEnumerable<int> idsContasAReceber)
        {
            // Duplicates are dropped so the id list sent to the query is no longer than needed.
            // With no ids left, the method returns an empty list and runs no query.
            var ids = idsContasAReceber.Distinct().ToList();
            if (!ids.Any())
                return new List<RecebimentoDeTituloBO>();

            // Contains becomes an IN filter on IdContaAReceber. Id breaks ties between receipts on
            // the same date, so the order is repeatable: two receipts on one day come out as Id 10
            // before Id 12.
            return (from recebimento in Db.GetTable<RecebimentoDeTituloEntity>().Cast<RecebimentoDeTituloEntity>()
                    where ids.Contains(recebimento.IdContaAReceber)
                    orderby recebimento.DataRecebimento, recebimento.Id
                    select new RecebimentoDeTituloBO
                    {
                        // Amounts and the retention coefficient are copied as stored; nothing is
                        // summed or recomputed.
                        Id = recebimento.Id,
                        TimeStamp = recebimento.TimeStamp,
                        IdContaAReceber = recebimento.IdContaAReceber,
                        DataRecebimento = recebimento.DataRecebimento,
                        IdContaCorrente = recebimento.IdContaCorrente,
                        NumeroDoCheque = recebimento.NumeroDoCheque,
                        IdMovimentacaoFinanceira = recebimento.IdMovimentacaoFinanceira,
                        ValorPrincipal = recebimento.ValorPrincipal,
                        ValorDosJuros = recebimento.ValorDosJuros,
                        ValorDaMulta = recebimento.ValorDaMulta,
                        ValorDeOutrosAcrescimos = recebimento.ValorDeOutrosAcrescimos,
                        ValorDaVariacaoCambial = recebimento.ValorDaVariacaoCambial,
                        ValorDosDescontos = recebimento.ValorDosDescontos,
                        ValorRecebido = recebimento.ValorRecebido,
                        CoeficienteDeRetencao = recebimento.CoeficienteDeRetencao
                    }).ToList();
        }
    }
}
