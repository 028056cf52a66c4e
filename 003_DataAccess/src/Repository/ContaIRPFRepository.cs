using System.Linq;
using DataAccess.Entity;
using Domain.interfaces;
using Domain.IRPF;

namespace DataAccess.Repository
{
    /// <summary>
    /// The accounts of the income-tax (IRPF) book (read only).
    /// </summary>
    public class ContaIRPFRepository : RepositoryBase, IContaIRPFRepository
    {
        /// <summary>
        /// Returns null when no account has this id.
        /// </summary>
        public ContaIRPFBO ConsultaConta(int idConta)
        {
            return (from conta in Db.GetTable<ContaIRPFEntity>().Cast<ContaIRPFEntity>()
                    where conta.Id == idConta
                    select new ContaIRPFBO
                    {
                        Id = conta.Id,
                        TimeStamp = conta.TimeStamp,
                        Nome = conta.Nome
                    }).FirstOrDefault();
        }
    }
}
