/*
 * Loads the open payables from supplier-invoice integrations into the contasAPagar field, then
 * sets each one's advance balance. carregaAdiantamentos iterates that field, so it only has work
 * after carregaContasAPagar has run. Payment and advance totals are summed per payable and per
 * supplier and then matched in memory.
 */
using System.Linq;
using DataAccess.Entity;
using DataTransfer.DTO;
using Domain.entity;

namespace DataAccess.Reader
{
    public partial class ContasAPagarIntegracaoReader
    {
        /// <summary>
        /// The payables integrated from an incoming invoice (integration "CONTA A PAGAR") that have a
        /// supplier and are still open, by due date.
        /// </summary>
        void carregaContasAPagar()
        {
            // The cast to int? lets the nullable IdFornecedor join the supplier id. A payable
            // whose supplier id is null or unmatched finds no row and drops out.
            var contas = (from integracao in Db.GetTable<IntegracaoDeNotaFiscalDeFornecedor>()
                          join conta in Db.GetTable<ContaAPagar>() on integracao.IdObjeto equals conta.Id
                          join fornecedor in Db.GetTable<ClienteFornecedorEntity>() on conta.IdFornecedor equals (int?)fornecedor.Id
                          where integracao.TipoDeIntegracao == "CONTA A PAGAR"
                          select new ContaAPagarIntegracaoDTO
                          {
                              // CnpjCpfFornecedor takes the CNPJ and falls back to the CPF when
                              // the CNPJ is null.
                              IdContaAPagar = conta.Id,
                              IdNotaFiscal = integracao.IdNotaFiscal,
                              IdFornecedor = fornecedor.Id,
                              NomeFornecedor = fornecedor.Nome,
                              CnpjCpfFornecedor = fornecedor.Cnpj ?? fornecedor.Cpf,
                              NumeroDocumento = conta.NumeroDocumento,
                              NumeroParcela = conta.NumeroParcela,
                              DataEmissao = conta.DataEmissao,
                              DataVencimento = conta.DataVencimento,
                              ValorPrincipal = conta.ValorPrincipal
                          }).ToList();

            // The ids come from the loaded list, so the payments query is limited to these
            // payables.
            var idsContas = contas.Select(c => c.IdContaAPagar).ToList();
            // The grouping runs in memory after ToList. A payable with no payment has no key in
            // the dictionary.
            var pagos = Db.GetTable<PagamentoDeTituloEntity>().Where(p => idsContas.Contains(p.IdContaAPagar)).ToList()
                          .GroupBy(p => p.IdContaAPagar).ToDictionary(g => g.Key, g => g.Sum(p => p.ValorPrincipal));
            // For example, a principal of 1000 with payments of 300 and 200 leaves 500 open. With
            // no payments the whole 1000 stays open.
            foreach (var conta in contas)
                conta.ValorEmAberto = conta.ValorPrincipal - (pagos.TryGetValue(conta.IdContaAPagar, out var pago) ? pago : 0m);

            // Payables that are fully paid or overpaid (0 or less) are dropped. A payable joined
            // to several integration rows appears once per row, so the GroupBy keeps only its
            // first copy. The id breaks ties on the due date.
            contasAPagar = contas.Where(c => c.ValorEmAberto > 0m).GroupBy(c => c.IdContaAPagar).Select(g => g.First())
                                 .OrderBy(c => c.DataVencimento).ThenBy(c => c.IdContaAPagar).ToList();
        }

        /// <summary>
        /// Sets on each payable the advances paid to suppliers of the same CNPJ root (of the same
        /// supplier where the root can't be had).
        /// </summary>
        void carregaAdiantamentos()
        {
            // Advances are summed per supplier id together with its CNPJ, or its CPF when the CNPJ
            // is null. Each balance can then be matched by document root or by id below.
            var saldos = (from adiantamento in Db.GetTable<Adiantamento>()
                          join fornecedor in Db.GetTable<ClienteFornecedorEntity>() on adiantamento.IdClienteFornecedor equals (int?)fornecedor.Id
                          group adiantamento by new { fornecedor.Id, Cnpj = fornecedor.Cnpj ?? fornecedor.Cpf } into g
                          select new SaldoDeAdiantamento { IdFornecedor = g.Key.Id, Cnpj = g.Key.Cnpj, Valor = g.Sum(a => a.Valor) }).ToList();

            // Every payable is assigned a sum, and it is 0 when no balance matches.
            foreach (var conta in contasAPagar)
            {
                // A null root switches the match to the supplier id.
                var raiz = calculaRaizDoCnpj(conta.CnpjCpfFornecedor);
                // With a root, the balances of every supplier that shares it are added up. For
                // example, two branches with 100 and 50 give 150, even when the payable's own
                // supplier has no advance.
                conta.SaldoDeAdiantamentos = saldos.Where(s => raiz != null ? s.RaizDoCnpj == raiz : s.IdFornecedor == conta.IdFornecedor).Sum(s => s.Valor);
            }
        }
    }
}
