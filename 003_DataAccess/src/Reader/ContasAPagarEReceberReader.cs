/*
 * Fills a payables and receivables DTO by running the PesquisaPagamentos stored procedure with the
 * filter. It then clears empty strings from the returned items and derives three distinct lookup
 * lists from those items: current accounts, companies and suppliers. The grouping steps read
 * pagamentos.Itens only after the procedure call and the cleanup, so that order must be kept.
 */
using DataAccess.Repository;
using DataTransfer.DTO;
using System.Linq;

namespace DataAccess.Reader
{

    public class ContasAPagarEReceberReader : RepositoryBase
    {
        public ContasAPagarEReceberDTO ListaPagamentos(FiltroDeContasAPagarEReceberDTO filtro)
        {
            var pagamentos = new ContasAPagarEReceberDTO();

            ExecutaProcedure("PesquisaPagamentos", filtro, pagamentos);
            // Runs before the grouping so that the name keys used below are taken from the cleaned
            // values.
            LimpaStringsVazias(pagamentos.Itens);

            // monta as listas

            // contas correntes
            var ccCollection = pagamentos.Itens
                .Where(item => item.IdContaCorrente.HasValue)
                .GroupBy(item => new { Id = item.IdContaCorrente, Nome = item.NomeDaContaCorrente })
                .Select(grupo => new ContasAPagarEReceberDTO.ContaCorrente()
                {
                    Id = grupo.Key.Id.Value,
                    Nome = grupo.Key.Nome,
                });
            pagamentos.ContasCorrentes = ccCollection.ToList();

            // empresas
            var empresasCollection = pagamentos.Itens
                .GroupBy(item => new { Id = item.IdEmpresa, Nome = item.NomeDaEmpresa })
                .Select(grupo => new ContasAPagarEReceberDTO.Empresa()
                {
                    Id = grupo.Key.Id,
                    Nome = grupo.Key.Nome,
                });
            pagamentos.Empresas = empresasCollection.ToList();

            // fornecedores
            var fornecedoresCollection = pagamentos.Itens
                .GroupBy(item => new { Id = item.IdFornecedor, Nome = item.NomeDoFornecedor, Cpf = item.CpfDoFornecedor, Cnpj = item.CnpjDoFornecedor })
                .Select(grupo => new ContasAPagarEReceberDTO.Fornecedor()
                {
                    Id = grupo.Key.Id,
                    Nome = grupo.Key.Nome,
                    Cpf = grupo.Key.Cpf,
                    Cnpj = grupo.Key.Cnpj,
                });
            pagamentos.Fornecedores = fornecedoresCollection.ToList();

            return pagamentos;
        }
    }

}
