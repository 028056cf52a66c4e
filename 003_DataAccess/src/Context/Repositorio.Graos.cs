using DataAccess.Repository;
using Domain.interfaces;

namespace DataAccess.Context
{
    /// <summary>
    /// Repositories of the grain, management accounting and feed areas.
    /// </summary>
    public partial class Repositorio
    {
        private TabelaDeCustosDeRecepcaoRepository tabelasDeCustosDeRecepcao;

        public ITabelaDeCustosDeRecepcaoRepository TabelasDeCustosDeRecepcao
        {
            get
            {
                return tabelasDeCustosDeRecepcao ?? (tabelasDeCustosDeRecepcao = new TabelaDeCustosDeRecepcaoRepository());
            }
        }
    }
}
