/*
 * Gives Repositorio lazy access to six repositories: stock items, storage locations, stock lots,
 * units of measure, stock groups and users. Each getter checks its private field, builds the
 * concrete repository with no arguments only when the field is still null, stores it, and hands it
 * out through its interface type.
 */
using DataAccess.Repository;
using Domain.interfaces;

namespace DataAccess.Context
{
    public partial class Repositorio
    {
        /// <summary>
        /// Has no initializer, so it is null until the ItensDeEstoque getter first runs and assigns
        /// it; that getter has no setter beside it.
        /// </summary>
        private ItemDeEstoqueRepository itensDeEstoque;
        private LocalDeArmazenagemRepository locaisDeArmazenagem;
        private LoteDeEstoqueRepository lotesDeEstoque;
        private UnidadeDeMedidaRepository unidadesDeMedida;
        private GrupoDeEstoqueRepository gruposDeEstoque;
        private UsuarioRepository usuarios;

        public IItemDeEstoqueRepository ItensDeEstoque
        {
            get
            {
                return itensDeEstoque ?? (itensDeEstoque = new ItemDeEstoqueRepository());
            }
        }

        public ILocalDeArmazenagemRepository LocaisDeArmazenagem
        {
            get
            {
                return locaisDeArmazenagem ?? (locaisDeArmazenagem = new LocalDeArmazenagemRepository());
            }
        }

        public ILoteDeEstoqueRepository LotesDeEstoque
        {
            get
            {
                return lotesDeEstoque ?? (lotesDeEstoque = new LoteDeEstoqueRepository());
            }
        }

        public IUnidadeDeMedidaRepository UnidadesDeMedida
        {
            get
            {
                return unidadesDeMedida ?? (unidadesDeMedida = new UnidadeDeMedidaRepository());
            }
        }

        public IGrupoDeEstoqueRepository GruposDeEstoque
        {
            get
            {
                return gruposDeEstoque ?? (gruposDeEstoque = new GrupoDeEstoqueRepository());
            }
        }

        public IUsuarioRepository Usuarios
        {
            get
            {
                return usuarios ?? (usuarios = new UsuarioRepository());
            }
        }
    }
}
