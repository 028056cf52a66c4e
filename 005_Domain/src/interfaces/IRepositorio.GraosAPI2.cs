namespace Domain.interfaces
{
    /// <summary>
    /// Repositories of the grain delivery slips and product gradings.
    /// </summary>
    public partial interface IRepositorio
    {
        IRomaneioRepository Romaneios { get; }

        IClassificacaoDeProdutoRepository ClassificacoesDeProdutos { get; }
    }
}
