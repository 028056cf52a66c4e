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
    }
}
