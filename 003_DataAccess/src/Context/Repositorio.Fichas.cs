using DataAccess.Repository;
using Domain.interfaces;

namespace DataAccess.Context
{
    public partial class Repositorio
    {
        private FichaDeEstoqueRepository fichasDeEstoque;

        public IFichaDeEstoqueRepository FichasDeEstoque
        {
            get
            {
                return fichasDeEstoque ?? (fichasDeEstoque = new FichaDeEstoqueRepository());
            }
        }
    }
}
