/*
 * Lists every crop phase joined to its crop for the crop's name, sorted by crop name and then by
 * the phase's sequence number.
 */
using System.Collections.Generic;
using System.Linq;
using DataAccess.Entity;
using DataTransfer.DTO;

namespace DataAccess.Reader
{
    public class FaseDeCulturaReader : BasicReader
    {
        /// <summary>
        /// The phases of every crop, by crop name and then in the order of the cycle.
        /// </summary>
        public List<FaseDeCulturaDTO> ListaFases()
        {
            // An inner join, so a phase whose crop id matches no crop is left out of the list.
            return (from fase in Db.GetTable<FaseDeCulturaEntity>()
                    join cultura in Db.GetTable<CulturaEntity>() on fase.IdCultura equals cultura.Id
                    orderby cultura.Nome, fase.Sequencia
                    select new FaseDeCulturaDTO()
                    {
                        Id = fase.Id,
                        IdCultura = fase.IdCultura,
                        NomeDaCultura = cultura.Nome,
                        Nome = fase.Nome,
                        Sequencia = fase.Sequencia,
                        TimeStamp = fase.TimeStamp
                    }).ToList();
        }
    }
}
