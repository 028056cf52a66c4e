using DataAccess.Repository;
using Domain.interfaces;

namespace DataAccess.Context
{
    /// <summary>
    /// Repositories of the grain delivery slips.
    /// </summary>
    public partial class Repositorio
    {
        private RomaneioRepository romaneios;

        public IRomaneioRepository Romaneios
        {
            get
            {
                return romaneios ?? (romaneios = new RomaneioRepository());
            }
        }
    }
}
