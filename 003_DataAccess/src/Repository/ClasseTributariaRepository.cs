using System.Linq;
using DataAccess.Entity;
using Domain.interfaces;
using Domain.Vendas;

namespace DataAccess.Repository
{
    /// <summary>
    /// Tax classes (cClassTrib) of IBS/CBS, read-only: the table is loaded from the official list.
    /// </summary>
    public class ClasseTributariaRepository : RepositoryBase, IClasseTributariaRepository
    {
        public IQueryable<ClasseTributariaBO> QueryClasses
        {
            get
            {
                return from classe in Db.GetTable<ClasseTributariaEntity>()
                       select new ClasseTributariaBO
                       {
                           Id = classe.Id,
                           TimeStamp = classe.TimeStamp,
                           IdCST = classe.IdCST,
                           Codigo = classe.Codigo,
                           Nome = classe.Nome
                       };
            }
        }

        /// <summary>
        /// Returns null when no class has this id.
        /// </summary>
        public ClasseTributariaBO ConsultaClasseTributaria(int idClasse)
        {
            return QueryClasses.FirstOrDefault(classe => classe.Id == idClasse);
        }
    }
}
