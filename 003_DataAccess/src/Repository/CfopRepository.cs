/*
 * Looks up a CFOP by its exact code and projects it into CfopBO; an unknown code gives null.
 */
using System.Linq;
using DataAccess.Entity;
using Domain.Compras;
using Domain.interfaces;

namespace DataAccess.Repository
{
    public class CfopRepository : RepositoryBase, ICfopRepository
    {
        public CfopBO ConsultaCfop(string codigo)
        {
            return Db.GetTable<CfopEntity>().Cast<CfopEntity>().Where(c => c.Codigo == codigo)
                     .Select(c => new CfopBO { Id = c.Id, Codigo = c.Codigo, Nome = c.Nome, TimeStamp = c.TimeStamp }).FirstOrDefault();
        }
    }
}
