using Domain.Compras;

namespace Domain.interfaces
{
    public interface IMapaDeCotacoesRepository
    {
        /// <summary>
        /// The map with its suppliers, items and quotes, or null for an unknown id.
        /// </summary>
        MapaDeCotacoesBO ConsultaMapa(int idMapa);

        void SalvaMapa(MapaDeCotacoesBO mapa);

        /// <summary>
        /// Queues the deletion of the map with its suppliers, items and quotes.
        /// </summary>
        void ExcluiMapa(int idMapa);
    }
}
