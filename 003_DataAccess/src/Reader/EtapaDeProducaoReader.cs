/*
 * Returns all production stages, with no filter, as DTOs that carry the TimeStamp column along
 * with the id and name. The query is deferred until ListaEtapas materializes it with ToList.
 */
using System.Collections.Generic;
using System.Linq;
using DataAccess.Context;
using Domain.entity;
using DataTransfer.DTO;
using DataAccess.Entity;

namespace DataAccess.Reader
{
    public class EtapaDeProducaoReader : BasicReader
    {
        IQueryable<EtapaDeProducaoDTO> QueryEtapas
        {
            get
            {
                return (from etapa in Db.GetTable<EtapaDeProducaoEntity>()
                        select new EtapaDeProducaoDTO()
                        {
                            Id = etapa.Id,
                            Nome = etapa.Nome,
                            TimeStamp = etapa.TimeStamp
                        });
            }
        }

        public List<EtapaDeProducaoDTO> ListaEtapas()
        {
            return QueryEtapas.ToList();
        }
    }
}
