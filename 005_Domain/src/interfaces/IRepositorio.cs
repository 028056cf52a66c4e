using System.Collections.Generic;

namespace Domain.interfaces
{
    /// <summary>
    /// Entry point to the repositories of one unit of work. Each property hands out the same
    /// repository for the life of the instance, so pools built by CriaPool are kept.
    /// </summary>
    public partial interface IRepositorio
    {
        IUnidadeDaFederacaoRepository UnidadesDaFederacao { get; }

        IVariedadeRepository Variedades { get; }

        /// <summary>
        /// Attaches loaded business objects to this repository, so that changes made to them
        /// afterwards are persisted by SubmitChanges.
        /// </summary>
        void Associa(IEnumerable<BasicBO> objetos);

        void SubmitChanges();
    }
}
