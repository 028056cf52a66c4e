using System.Collections.Generic;
using Domain.ContabilidadeGerencial;

namespace Domain.interfaces
{
    public interface ICentroDeCustoRepository
    {
        /// <summary>
        /// Loads every cost centre; from then on reads are served from memory.
        /// </summary>
        void CriaPool();

        /// <summary>
        /// Null when no cost centre has this id.
        /// </summary>
        CentroDeCustoBO Consulta(int idCentroDeCusto);

        /// <summary>
        /// The cost centres with these ids; an id that does not exist is left out.
        /// </summary>
        List<CentroDeCustoBO> Lista(IEnumerable<int> idsCentrosDeCustos);

        void Salva(CentroDeCustoBO centroDeCusto);
    }
}
