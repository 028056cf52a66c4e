using Domain.Packing;

namespace Domain.interfaces
{
    public interface IPackingHouseRepository
    {
        /// <summary>
        /// Null when no packing house has this id.
        /// </summary>
        PackingHouseBO ConsultaPackingHouse(int idPackingHouse);
    }
}
