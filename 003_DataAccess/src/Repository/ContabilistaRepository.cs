/*
 * Lists every accountant, ordered by id, with name, CNPJ and CPF.
 */
using System.Collections.Generic;
using System.Linq;
using DataAccess.Entity;
using Domain.ContabilidadeGerencial;
using Domain.interfaces;

namespace DataAccess.Repository
{
    public class ContabilistaRepository : RepositoryBase, IContabilistaRepository
    {
        public List<ContabilistaBO> ListaContabilistas()
        {
            return Db.GetTable<ContabilistaEntity>().OrderBy(c => c.Id)
                .Select(c => new ContabilistaBO { Id = c.Id, TimeStamp = c.TimeStamp, Nome = c.Nome, Cnpj = c.Cnpj, Cpf = c.Cpf }).ToList();
        }
    }
}
