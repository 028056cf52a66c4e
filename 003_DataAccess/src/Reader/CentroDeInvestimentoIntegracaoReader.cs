/*
 * Reads the active business units that have no parent unit and returns them as investment-centre
 * records for integration. The query is built lazily and runs against the database only when
 * ListaCentrosDeInvestimentoAtivos calls ToList.
 */
using DataAccess.Context;
using DataAccess.Entity;
using DataTransfer.DTO;
using Domain.entity;
using Domain.interfaces;
using System.Collections.Generic;
using System.Linq;
using Infra.TypeExtension;

namespace DataAccess.Reader
{
    public class CentroDeInvestimentoIntegracaoReader : BasicReader
    {
        IQueryable<CentroDeInvestimentoIntegracaoDTO> QueryCentrosDeInvestimento
        {
            get
            {
                // The null IdUnidadeMae filter keeps only top-level units, so any unit with a
                // parent is left out even when it is active.
                return (from centro in Db.GetTable<UnidadeDeNegocioEntity>()
                        where centro.IdUnidadeMae == null && centro.Ativa
                        select new CentroDeInvestimentoIntegracaoDTO()
                        {
                            IdCentroDeInvestimento = centro.Id,
                            Nome = centro.Nome,
                        });
            }
        }

        public List<CentroDeInvestimentoIntegracaoDTO> ListaCentrosDeInvestimentoAtivos()
        {
            return QueryCentrosDeInvestimento.ToList();
        }
    }
}
