/*
 * Adds the MDFes, CTes and accountants repositories, each constructed the first time its property
 * is read and then returned from its private field, so repeated reads on one Repositorio share a
 * single instance.
 */
using DataAccess.Repository;
using Domain.interfaces;

namespace DataAccess.Context
{
    public partial class Repositorio
    {
        private MDFeRepository mdfes;
        private CTeRepository ctes;
        private ContabilistaRepository contabilistas;

        public IMDFeRepository MDFes
        {
            get
            {
                return mdfes ?? (mdfes = new MDFeRepository());
            }
        }

        public ICTeRepository CTes
        {
            get
            {
                return ctes ?? (ctes = new CTeRepository());
            }
        }

        public IContabilistaRepository Contabilistas
        {
            get
            {
                return contabilistas ?? (contabilistas = new ContabilistaRepository());
            }
        }
    }
}
