/*
 * Lists every profile as a DTO with id, name and timestamp, ordered by name, with no filtering
 * applied.
 */
using System.Collections.Generic;
using System.Linq;
using DataAccess.Entity;
using DataTransfer.DTO;

namespace DataAccess.Reader
{
    public class PerfilReader : BasicReader
    {
        /// <summary>
        /// Every profile, by name.
        /// </summary>
        public List<PerfilDTO> ListaPerfis()
        {
            return Db.GetTable<PerfilEntity>().Cast<PerfilEntity>().OrderBy(p => p.Nome)
                     .Select(p => new PerfilDTO { Id = p.Id, Nome = p.Nome, TimeStamp = p.TimeStamp }).ToList();
        }
    }
}
