/*
 * Reads and inserts advance-payment accounts, keyed by company and holder. Consulta returns only
 * an active account, or null. Salva only queues a new row on the shared context.
 */
using System.Linq;
using DataAccess.Entity;
using Domain.Financeiro;
using Domain.interfaces;

namespace DataAccess.Repository
{
    public class ContaDeAdiantamentoRepository : RepositoryBase, IContaDeAdiantamentoRepository
    {
        public ContaDeAdiantamentoBO Consulta(int idEmpresa, int idTitular)
        {
            // When a company and holder have several active accounts, the one with the lowest Id
            // is returned. Inactive accounts are never returned.
            return Db.GetTable<ContaDeAdiantamentoEntity>()
                     .Where(c => c.IdEmpresa == idEmpresa && c.IdTitular == idTitular && c.Ativa)
                     .OrderBy(c => c.Id)
                     .Select(c => new ContaDeAdiantamentoBO
                     {
                         Id = c.Id,
                         TimeStamp = c.TimeStamp,
                         Nome = c.Nome,
                         Ativa = c.Ativa,
                         IdEmpresa = c.IdEmpresa,
                         IdTitular = c.IdTitular,
                         IdContaContabil = c.IdContaContabil
                     })
                     .FirstOrDefault();
        }

        public void Salva(ContaDeAdiantamentoBO contaDeAdiantamento)
        {
            // Salva does not use the argument's Id or TimeStamp; every call queues a new row.
            var entity = new ContaDeAdiantamentoEntity
            {
                Nome = contaDeAdiantamento.Nome,
                Ativa = contaDeAdiantamento.Ativa,
                IdEmpresa = contaDeAdiantamento.IdEmpresa,
                IdTitular = contaDeAdiantamento.IdTitular,
                IdContaContabil = contaDeAdiantamento.IdContaContabil
            };
            entity.PropertyChanged += contaDeAdiantamento.EntityChanged;
            Db.GetTable<ContaDeAdiantamentoEntity>().InsertOnSubmit(entity);
        }
    }
}
