using System.Collections.Generic;
using Domain.Administracao;

namespace Domain.interfaces
{
    public interface IPreferenciaDeColunaRepository
    {
        /// <summary>
        /// The column preferences of the user for the view (none for an unknown user or view).
        /// </summary>
        List<PreferenciaDeColunaBO> Lista(int idUsuario, string nomeDaView);

        /// <summary>
        /// Queues the preference for insert (Id 0) or update; written at SubmitChanges.
        /// </summary>
        void SalvaPreferencia(PreferenciaDeColunaBO preferencia);
    }
}
