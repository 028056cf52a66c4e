using Domain.Financeiro;

namespace Domain.interfaces
{
    public interface IMoedaRepository
    {
        /// <summary>
        /// Null when no currency has that Id.
        /// </summary>
        MoedaBO ConsultaMoeda(int idMoeda);
    }
}
