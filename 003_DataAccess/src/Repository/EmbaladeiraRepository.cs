using System.Collections.Generic;
using System.Linq;
using DataAccess.Entity;
using Domain.interfaces;
using Domain.Packing;

namespace DataAccess.Repository
{
    public class EmbaladeiraRepository : RepositoryBase, IEmbaladeiraRepository
    {
        private IQueryable<EmbaladeiraBO> QueryEmbaladeiras
        {
            get
            {
                return from embaladeira in Db.GetTable<EmbaladeiraEntity>()
                       select new EmbaladeiraBO
                       {
                           Id = embaladeira.Id,
                           TimeStamp = embaladeira.TimeStamp,
                           Nome = embaladeira.Nome,
                           IdPackingHouse = embaladeira.IdPackingHouse,
                           IdFuncionario = embaladeira.IdFuncionario
                       };
            }
        }

        public List<EmbaladeiraBO> ListaEmbaladeiras(IEnumerable<int> idsEmbaladeiras)
        {
            // Materialized so LINQ to SQL sends the ids as an IN list.
            var ids = idsEmbaladeiras.ToList();
            return QueryEmbaladeiras.Where(e => ids.Contains(e.Id)).ToList();
        }
    }
}
