using System.Collections.Generic;
using Domain.Frota;

namespace Domain.interfaces
{
    public interface IAbastecimentoDeCombustivelRepository
    {
        /// <summary>
        /// Null when no fill-up has the id.
        /// </summary>
        AbastecimentoDeCombustivelBO ConsultaAbastecimento(int idAbastecimento);

        void SalvaAbastecimento(AbastecimentoDeCombustivelBO abastecimento);

        /// <summary>
        /// Queues new fill-ups for insertion; SubmitChanges gives them their Id.
        /// </summary>
        void IncluiAbastecimentos(IEnumerable<AbastecimentoDeCombustivelBO> abastecimentos);

        void ExcluiAbastecimento(int idAbastecimento);
    }
}
