/*
 * Repository contract for VariedadeBO: look up, save or delete a variety by id, plus CriaPool.
 */
using Domain.PlanejamentoAgricola;

namespace Domain.interfaces
{
    public interface IVariedadeRepository
    {
        void CriaPool();

        VariedadeBO ConsultaVariedade(int idVariedade);

        void SalvaVariedade(VariedadeBO variedade);

        void ExcluiVariedade(int idVariedade);
    }
}
