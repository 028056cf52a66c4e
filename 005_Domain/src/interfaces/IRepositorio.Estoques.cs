namespace Domain.interfaces
{
    /// <summary>
    /// Repositories of stock, purchases and finance, and the users the documents are attributed
    /// to.
    /// </summary>
    public partial interface IRepositorio
    {
        IItemDeEstoqueRepository ItensDeEstoque { get; }

        ILocalDeArmazenagemRepository LocaisDeArmazenagem { get; }

        ILoteDeEstoqueRepository LotesDeEstoque { get; }

        IUnidadeDeMedidaRepository UnidadesDeMedida { get; }

        IGrupoDeEstoqueRepository GruposDeEstoque { get; }

        IUsuarioRepository Usuarios { get; }
    }
}
