using System.Collections.Generic;
using Domain.Compras;

namespace Domain.interfaces
{
    public interface IMedicaoDeServicoRepository
    {
        /// <summary>
        /// Returns null when no measurement has this id.
        /// </summary>
        MedicaoDeServicoBO ConsultaMedicao(int idMedicao);

        /// <summary>
        /// Id 0 inserts; any other Id must exist. Written by the next SubmitChanges.
        /// </summary>
        void SalvaMedicao(MedicaoDeServicoBO medicao);

        List<MedicaoDeServicoBO> ListaMedicoesDaOrdem(int idOrdemDeCompra);

        /// <summary>
        /// Queues the deletion of the measurements; an unknown id throws.
        /// </summary>
        void ExcluiMedicoes(List<int> idsMedicoes);
    }
}
