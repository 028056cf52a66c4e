/*
 * Lists every culture row, with no filter, as integration records holding only the id and name.
 * The query is deferred and runs against the database once ListaCulturas calls ToList.
 */
using System.Collections.Generic;
using System.Linq;
using Infra.TypeExtension;
using DataAccess.Context;
using Domain.entity;
using Domain.interfaces;
using DataTransfer.DTO;
using DataAccess.Entity;

namespace DataAccess.Reader
{
    public class CulturaIntegracaoReader : BasicReader
    {
        IQueryable<CulturaIntegracaoDTO> QueryCulturas
        {
            get
            {
                return (from cultura in Db.GetTable<CulturaEntity>()
                        select new CulturaIntegracaoDTO()
                        {
                            IdCultura = cultura.Id,
                            Nome = cultura.Nome,
                        });
            }
        }

        public List<CulturaIntegracaoDTO> ListaCulturas()
        {
            return QueryCulturas.ToList();
        }
    }
}
