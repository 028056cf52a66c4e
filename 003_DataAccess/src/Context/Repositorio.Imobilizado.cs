/*
 * Exposes the fixed-asset items repository, built on the first read of ItensDoImobilizado and
 * cached in its field for all later reads.
 */
using DataAccess.Repository;
using Domain.interfaces;

namespace DataAccess.Context
{
    public partial class Repositorio
    {
        private ItemDeImobilizadoRepository itensDoImobilizado;

        public IItemDeImobilizadoRepository ItensDoImobilizado
        {
            get
            {
                return itensDoImobilizado ?? (itensDoImobilizado = new ItemDeImobilizadoRepository());
            }
        }
    }
}
