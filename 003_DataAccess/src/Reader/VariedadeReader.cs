/*
 * Reads plant varieties as DTOs: all of them, those of one crop, or one by id. Each of these
 * narrows one shared projection that is already ordered by name.
 */
using System.Collections.Generic;
using System.Linq;
using DataAccess.Entity;
using DataTransfer.DTO;

namespace DataAccess.Reader
{
    public class VariedadeReader : BasicReader
    {
        /// <summary>
        /// The orderby is in the base query, so both lists come back by name without sorting of
        /// their own. The filters in ListaVariedades(int) and ConsultaVariedade are added on top of
        /// it.
        /// </summary>
        IQueryable<VariedadeDTO> QueryVariedades
        {
            get
            {
                return (from variedade in Db.GetTable<VariedadeEntity>()
                        orderby variedade.Nome
                        select new VariedadeDTO()
                        {
                            Ativo = variedade.Ativo,
                            Ciclo = variedade.Ciclo,
                            Cor = variedade.Cor,
                            Id = variedade.Id,
                            IdCultura = variedade.IdCultura,
                            Nome = variedade.Nome,
                            TimeStamp = variedade.TimeStamp
                        });
            }
        }

        public List<VariedadeDTO> ListaVariedades()
        {
            return QueryVariedades.ToList();
        }

        public List<VariedadeDTO> ListaVariedades(int idCultura)
        {
            return QueryVariedades.Where(v => v.IdCultura == idCultura).ToList();
        }

        /// <summary>
        /// Null when no variety has the id.
        /// </summary>
        public VariedadeDTO ConsultaVariedade(int idVariedade)
        {
            return QueryVariedades.Where(v => v.Id == idVariedade).FirstOrDefault();
        }
    }
}
