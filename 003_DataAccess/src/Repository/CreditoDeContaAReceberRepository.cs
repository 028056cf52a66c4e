using System.Collections.Generic;
using System.Linq;
using DataAccess.Entity;
using Domain.entity;
using Domain.Financeiro;
using Domain.interfaces;

namespace DataAccess.Repository
{
    /// <summary>
    /// The credits of the accounting entry that gave rise to a receivable: the entry of the
    /// receivable's origin document (an outgoing note's instalment, "NF Saída", was posted as
    /// "Nota Fiscal de Saída"; other origins under their own name), on accounts that post to the
    /// IRPF book.
    /// </summary>
    public class CreditoDeContaAReceberRepository : RepositoryBase, ICreditoDeContaAReceberRepository
    {
        private static readonly Dictionary<string, string> origensDosLancamentos = new Dictionary<string, string>
        {
            { "NF Saída", "Nota Fiscal de Saída" }
        };

        public List<CreditoDeContaAReceberBO> ListaCreditosDeContaAReceber(int idContaAReceber)
        {
            var conta = Db.GetTable<ContaAReceber>().Cast<ContaAReceber>().Where(c => c.Id == idContaAReceber).FirstOrDefault();
            if (conta == null || conta.IdOrigem == null || conta.Origem == null)
                return new List<CreditoDeContaAReceberBO>();

            var origem = origensDosLancamentos.TryGetValue(conta.Origem, out var origemDoLancamento) ? origemDoLancamento : conta.Origem;
            var idOrigem = conta.IdOrigem.Value;

            return (from lancamento in Db.GetTable<LancamentoContabilEntity>().Cast<LancamentoContabilEntity>()
                    join partida in Db.GetTable<PartidaContabil>().Cast<PartidaContabil>() on lancamento.Id equals partida.IdLancamento
                    join contaContabil in Db.GetTable<ContaContabilEntity>().Cast<ContaContabilEntity>() on partida.IdContaContabil equals contaContabil.Id
                    where lancamento.Origem == origem && lancamento.IdOrigem == idOrigem
                          && partida.ValorCredito != null && partida.ValorCredito != 0
                          && contaContabil.IdContaIRPF != null
                    orderby partida.Id
                    select new CreditoDeContaAReceberBO
                    {
                        IdContaAReceber = idContaAReceber,
                        IdLancamento = lancamento.Id,
                        IdPartida = partida.Id,
                        IdContaContabil = partida.IdContaContabil,
                        IdImovelRural = partida.IdImovelRural,
                        Historico = partida.Historico,
                        Valor = partida.ValorCredito.Value
                    }).ToList();
        }
    }
}
