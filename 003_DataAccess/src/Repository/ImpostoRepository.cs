/*
 * Lists the taxes of one company as business objects, sorted by name.
 */
using System.Collections.Generic;
using System.Linq;
using DataAccess.Entity;
using Domain.ContabilidadeGerencial;
using Domain.interfaces;

namespace DataAccess.Repository
{
    /// <summary>
    /// The taxes each company posts on its sales.
    /// </summary>
    public class ImpostoRepository : RepositoryBase, IImpostoRepository
    {
        public List<ImpostoBO> ListaImpostos(int idEmpresa)
        {
            // The filter and the ordering run in the query; a company with no taxes gets an empty
            // list, not null.
            return (from imposto in Db.GetTable<ImpostoEntity>().Cast<ImpostoEntity>()
                    where imposto.IdEmpresa == idEmpresa
                    orderby imposto.Nome
                    select new ImpostoBO
                    {
                        Id = imposto.Id,
                        TimeStamp = imposto.TimeStamp,
                        IdEmpresa = imposto.IdEmpresa,
                        Nome = imposto.Nome,
                        IdContaDebito = imposto.IdContaDebito,
                        IdContaProvisao = imposto.IdContaProvisao
                    }).ToList();
        }
    }
}
