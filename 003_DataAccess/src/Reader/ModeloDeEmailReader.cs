using System.Collections.Generic;
using System.Linq;
using DataAccess.Entity;
using DataTransfer.DTO;

namespace DataAccess.Reader
{
    public class ModeloDeEmailReader : BasicReader
    {
        /// <summary>
        /// The company's template of the kind, or else the one for all companies; null when
        /// there is none.
        /// </summary>
        public ModeloDeEmailDTO ConsultaModelo(string tipo, int idEmpresa)
        {
            return Db.GetTable<ModeloDeEmailEntity>().Cast<ModeloDeEmailEntity>()
                     .Where(m => m.Tipo == tipo && (m.IdEmpresa == idEmpresa || m.IdEmpresa == null))
                     .OrderBy(m => m.IdEmpresa == null ? 1 : 0)
                     .Select(m => new ModeloDeEmailDTO { Id = m.Id, Tipo = m.Tipo, IdEmpresa = m.IdEmpresa, Assunto = m.Assunto, Corpo = m.Corpo })
                     .FirstOrDefault();
        }

        /// <summary>
        /// Every template, by kind and company (the general one first).
        /// </summary>
        public List<ModeloDeEmailDTO> ListaModelos()
        {
            return Db.GetTable<ModeloDeEmailEntity>().Cast<ModeloDeEmailEntity>()
                     .OrderBy(m => m.Tipo).ThenBy(m => m.IdEmpresa)
                     .Select(m => new ModeloDeEmailDTO { Id = m.Id, Tipo = m.Tipo, IdEmpresa = m.IdEmpresa, Assunto = m.Assunto, Corpo = m.Corpo })
                     .ToList();
        }
    }
}
