using System.Collections.Generic;
using Domain.Compras;

namespace Domain.interfaces
{
    public interface IResumoNFeRepository
    {
        /// <summary>
        /// The summaries stored for any of the access keys.
        /// </summary>
        List<ResumoNFeBO> ListaResumosUsandoChaveDeAcesso(IEnumerable<string> chavesDeAcesso);

        /// <summary>
        /// The summary, or null for an unknown id.
        /// </summary>
        ResumoNFeBO ConsultaResumo(int idResumo);

        void SalvaResumo(ResumoNFeBO resumo);

        void SalvaResumos(IEnumerable<ResumoNFeBO> resumos);
    }
}
