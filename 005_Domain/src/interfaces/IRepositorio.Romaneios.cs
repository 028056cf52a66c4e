namespace Domain.interfaces
{
    /// <summary>
    /// Repositories of the grain delivery slips and product gradings.
    /// </summary>
    public partial interface IRepositorio
    {
        IRomaneioRepository Romaneios { get; }

        IRomaneioDeEntradaRepository RomaneiosDeEntrada { get; }

        IClassificacaoDeProdutoRepository ClassificacoesDeProdutos { get; }
    }
}
