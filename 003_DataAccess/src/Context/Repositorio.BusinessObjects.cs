using DataAccess.Repository;
using Domain.interfaces;

namespace DataAccess.Context
{
    /// <summary>
    /// Repositories of the currencies and their rates (kept up to date by the rate updaters of
    /// BusinessObjects).
    /// </summary>
    public partial class Repositorio
    {
        private MoedaRepository moedas;
        private ValorDeMoedaRepository valoresDeMoedas;

        public IMoedaRepository Moedas
        {
            get
            {
                return moedas ?? (moedas = new MoedaRepository());
            }
        }

        public IValorDeMoedaRepository ValoresDeMoedas
        {
            get
            {
                return valoresDeMoedas ?? (valoresDeMoedas = new ValorDeMoedaRepository());
            }
        }
    }
}
