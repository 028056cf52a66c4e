using System.Collections.Generic;
using System.Linq;
using DataAccess.Entity;
using Domain.Imobilizado;
using Domain.interfaces;

namespace DataAccess.Repository
{
    public class ImovelRuralRepository : RepositoryBase, IImovelRuralRepository
    {
        /// <summary>
        /// Every rural property by id, once CriaPool has run; kept for the life of the repository.
        /// </summary>
        private Dictionary<int, ImovelRuralBO> pool;

        public void CriaPool()
        {
            pool = (from imovel in Db.GetTable<ImovelRuralEntity>()
                    select new ImovelRuralBO
                    {
                        Id = imovel.Id,
                        Nome = imovel.Nome,
                        IdEmpresa = imovel.IdEmpresa,
                        Ativo = imovel.Ativo,
                        TimeStamp = imovel.TimeStamp
                    }).ToDictionary(i => i.Id);
        }
    }
}
