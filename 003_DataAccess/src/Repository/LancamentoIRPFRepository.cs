using System.Linq;
using DataAccess.Entity;
using Domain.interfaces;

namespace DataAccess.Repository
{
    public class LancamentoIRPFRepository : RepositoryBase, ILancamentoIRPFRepository
    {
        public void ExcluiLancamentoDaOrigem(int idLancamentoDeOrigem)
        {
            var tabela = Db.GetTable<LancamentoIRPFEntity>();
            tabela.DeleteAllOnSubmit(tabela.Where(l => l.IdOrigem == idLancamentoDeOrigem).ToList());
        }
    }
}
