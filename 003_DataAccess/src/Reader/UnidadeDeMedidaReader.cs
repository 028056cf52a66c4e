using System.Collections.Generic;
using System.Linq;
using DataAccess.Entity;
using Domain.Estoques;

namespace DataAccess.Reader
{
    public class UnidadeDeMedidaReader : BasicReader
    {
        /// <summary>
        /// Every unit of measure, the inactive ones included, so a record that still names one
        /// shows it.
        /// </summary>
        public List<UnidadeDeMedidaBO> ListaUnidades()
        {
            return this.Db.GetTable<UnidadeDeMedidaEntity>()
                .Select(u => new UnidadeDeMedidaBO { Id = u.Id, Abreviatura = u.Abreviatura, Nome = u.Nome, IsAtiva = u.IsAtiva })
                .ToList();
        }
    }
}
