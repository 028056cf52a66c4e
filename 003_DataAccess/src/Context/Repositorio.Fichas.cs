/*
 * Provides lazily built repositories for stock record cards and events: the first read of
 * FichasDeEstoque or Eventos creates the repository and caches it in its field for every later
 * read.
 */
using DataAccess.Repository;
using Domain.interfaces;

namespace DataAccess.Context
{
    public partial class Repositorio
    {
        private FichaDeEstoqueRepository fichasDeEstoque;
        private EventoRepository eventos;

        public IFichaDeEstoqueRepository FichasDeEstoque
        {
            get
            {
                return fichasDeEstoque ?? (fichasDeEstoque = new FichaDeEstoqueRepository());
            }
        }

        public IEventoRepository Eventos
        {
            get
            {
                return eventos ?? (eventos = new EventoRepository());
            }
        }
    }
}
