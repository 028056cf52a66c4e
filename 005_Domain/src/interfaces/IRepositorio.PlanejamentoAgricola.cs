namespace Domain.interfaces
{
    public partial interface IRepositorio
    {
        ICustoEstimadoDeProdutoAgricolaRepository CustosEstimadosDeProdutosAgricolas { get; }

        ICategoriaDeFinanciamentoRepository CategoriasDeFinanciamento { get; }
    }
}
