/*
 * Reads, saves and deletes accounts payable together with their payments. Consulta projects the
 * account, then adds a short supplier record when one is set, then appends all payments in Id
 * order. Salva queues an insert or updates the tracked account, and queues every payment that has
 * no id yet; payments that already have an id are left unchanged. Deleting by origin also removes
 * the foreign-currency documents linked to those accounts.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DataAccess.Entity;
using Domain.Financeiro;
using Domain.interfaces;

namespace DataAccess.Repository
{
    public class ContaAPagarRepository : RepositoryBase, IContaAPagarRepository
    {
        public ContaAPagarBO Consulta(int idConta)
        {
            var conta = Db.GetTable<Domain.entity.ContaAPagar>().Cast<Domain.entity.ContaAPagar>().Where(c => c.Id == idConta).Select(c => new ContaAPagarBO
            {
                Id = c.Id,
                IdAnoAgricola = c.IdAnoAgricola,
                Origem = c.Origem,
                IdOrigem = c.IdOrigem,
                DataEmissao = c.DataEmissao,
                DataVencimento = c.DataVencimento,
                ValorPrincipal = c.ValorPrincipal,
                Observacoes = c.Observacoes,
                IdFornecedor = c.IdFornecedor,
                NumeroDocumento = c.NumeroDocumento,
                NumeroParcela = c.NumeroParcela,
                ValorDosJurosProvisionados = c.ValorDosJurosProvisionados,
                TimeStamp = c.TimeStamp
            }).FirstOrDefault();
            // An unknown id returns null before the related queries run.
            if (conta == null)
                return null;
            // The supplier is optional, and only its name and document fields are filled.
            if (conta.IdFornecedor.HasValue)
                conta.Fornecedor = Db.GetTable<ClienteFornecedorEntity>().Cast<ClienteFornecedorEntity>().Where(f => f.Id == conta.IdFornecedor.Value)
                    .Select(f => new ClienteFornecedorBO { Id = f.Id, Nome = f.Nome, NomeFantasia = f.NomeFantasia, Cnpj = f.Cnpj, Cpf = f.Cpf }).FirstOrDefault();
            // Payments are appended to the business object's list in Id order.
            conta.Pagamentos.AddRange(Db.GetTable<PagamentoDeTituloEntity>().Cast<PagamentoDeTituloEntity>().Where(p => p.IdContaAPagar == idConta).OrderBy(p => p.Id)
                .Select(p => new ContaAPagarBO.Pagamento
                {
                    Id = p.Id,
                    IdContaAPagar = p.IdContaAPagar,
                    DataPagamento = p.DataPagamento,
                    IdContaCorrente = p.IdContaCorrente,
                    ValorPrincipal = p.ValorPrincipal,
                    ValorDosJuros = p.ValorDosJuros,
                    ValorDaMulta = p.ValorDaMulta,
                    ValorDeOutrosAcrescimos = p.ValorDeOutrosAcrescimos,
                    ValorDosDescontos = p.ValorDosDescontos,
                    ValorPago = p.ValorPago,
                    TimeStamp = p.TimeStamp
                }).ToList());
            return conta;
        }

        public void Salva(ContaAPagarBO conta)
        {
            var tabela = Db.GetTable<Domain.entity.ContaAPagar>();
            Domain.entity.ContaAPagar entity;
            if (conta.Id == 0)
            {
                entity = new Domain.entity.ContaAPagar();
                tabela.InsertOnSubmit(entity);
            }
            else
            {
                entity = tabela.Cast<Domain.entity.ContaAPagar>().Where(c => c.Id == conta.Id).FirstOrDefault();
                if (entity == null)
                    throw new Exception("Conta a pagar não encontrada!");
                // Only an existing account passes its stored TimeStamp along.
                Copia(conta.TimeStamp, entity.TimeStamp);
            }
            entity.IdAnoAgricola = conta.IdAnoAgricola;
            entity.Origem = conta.Origem;
            entity.IdOrigem = conta.IdOrigem;
            entity.DataEmissao = conta.DataEmissao;
            entity.DataVencimento = conta.DataVencimento;
            entity.ValorPrincipal = conta.ValorPrincipal;
            entity.Observacoes = conta.Observacoes;
            entity.IdFornecedor = conta.IdFornecedor;
            entity.NumeroDocumento = conta.NumeroDocumento;
            entity.NumeroParcela = conta.NumeroParcela;
            entity.ValorDosJurosProvisionados = conta.ValorDosJurosProvisionados;
            entity.PropertyChanged += conta.EntityChanged;
            // Only payments with Id 0 are inserted; saved payments are neither updated nor
            // removed, so editing one here has no effect.
            foreach (var pagamento in conta.Pagamentos.Where(p => p.Id == 0))
            {
                var pagamentoEntity = new PagamentoDeTituloEntity
                {
                    IdContaAPagar = conta.Id,
                    DataPagamento = pagamento.DataPagamento,
                    IdContaCorrente = pagamento.IdContaCorrente,
                    ValorPrincipal = pagamento.ValorPrincipal,
                    ValorDosJuros = pagamento.ValorDosJuros,
                    ValorDaMulta = pagamento.ValorDaMulta,
                    ValorDeOutrosAcrescimos = pagamento.ValorDeOutrosAcrescimos,
                    ValorDosDescontos = pagamento.ValorDosDescontos,
                    ValorPago = pagamento.ValorPago
                };
                // Lets each payment receive the changes the context makes to its row on submit.
                pagamentoEntity.PropertyChanged += pagamento.EntityChanged;
                Db.GetTable<PagamentoDeTituloEntity>().InsertOnSubmit(pagamentoEntity);
            }
        }
    
        public void Salva(IEnumerable<ContaAPagarBO> contas)
        {
            // Each account is queued in turn; nothing is written until the context is submitted,
            // so the whole batch goes in one submit.
            foreach (var conta in contas)
                Salva(conta);
        }

        public void ExcluiContasAPagar(string origem, int idOrigem)
        {
            var tabela = Db.GetTable<Domain.entity.ContaAPagar>();
            // The accounts are loaded first so their Ids can select the linked foreign-currency
            // documents.
            var contas = tabela.Where(c => c.Origem == origem && c.IdOrigem == idOrigem).ToList();
            var ids = contas.Select(c => c.Id).ToList();
            var documentos = Db.GetTable<DocumentoEmMoedaEstrangeiraEntity>();
            // Documents match on the accounts-payable document type and the account Id; with no
            // matching accounts the id list is empty and no document is deleted.
            documentos.DeleteAllOnSubmit(documentos.Where(d => d.TipoDeDocumento == ContaAPagarBO.TipoDeDocumento && ids.Contains(d.IdDocumento)).ToList());
            // The accounts are queued after their documents; zero matches queues nothing.
            tabela.DeleteAllOnSubmit(contas);
        }

        public void ExcluiContaAPagar(int idConta)
        {
            var tabela = Db.GetTable<Domain.entity.ContaAPagar>();
            var entity = tabela.Cast<Domain.entity.ContaAPagar>().Where(c => c.Id == idConta).FirstOrDefault();
            // Unlike deletion by origin, deleting an unknown id is an error.
            if (entity == null)
                throw new Exception("Conta a pagar não encontrada!");
            tabela.DeleteOnSubmit(entity);
        }
    }
}
