/*
 * Reads system parameters through one shared projection to DTOs, which callers look up by id or by
 * name, or list by name.
 */
using System.Collections.Generic;
using System.Linq;
using DataAccess.Entity;
using DataTransfer.DTO;

namespace DataAccess.Reader
{
    public class ParametroDeSistemaReader : BasicReader
    {
        /// <summary>
        /// Deferred query shared by all three lookups; each caller's filter or sort is added before
        /// it runs.
        /// </summary>
        private IQueryable<ParametroDeSistemaDTO> QueryParametros
        {
            get
            {
                return Db.GetTable<ParametroDeSistemaEntity>().Cast<ParametroDeSistemaEntity>().Select(p => new ParametroDeSistemaDTO
                {
                    Id = p.Id, Nome = p.Nome, Descricao = p.Descricao, Valor = p.Valor, Protegido = p.Protegido, TimeStamp = p.TimeStamp
                });
            }
        }

        public ParametroDeSistemaDTO ConsultaParametro(int idParametro)
        {
            // No row with this id yields null.
            return QueryParametros.Where(p => p.Id == idParametro).FirstOrDefault();
        }

        public ParametroDeSistemaDTO ConsultaParametro(string nome)
        {
            // The name must match as the database compares it. With several matches the first one
            // returned wins, and with none the result is null.
            return QueryParametros.Where(p => p.Nome == nome).FirstOrDefault();
        }

        /// <summary>
        /// Every parameter, by name.
        /// </summary>
        public List<ParametroDeSistemaDTO> ListaParametros()
        {
            return QueryParametros.OrderBy(p => p.Nome).ToList();
        }
    }
}
