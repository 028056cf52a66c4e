/*
 * Further planning repositories of the unit of work: estimated costs of farm products, financing
 * categories, farms, plots, crops, companies and fields.
 */
namespace Domain.interfaces
{
    public partial interface IRepositorio
    {
        ICustoEstimadoDeProdutoAgricolaRepository CustosEstimadosDeProdutosAgricolas { get; }

        ICategoriaDeFinanciamentoRepository CategoriasDeFinanciamento { get; }

        IFazendaRepository Fazendas { get; }

        ITalhaoRepository Talhoes { get; }

        ICulturaRepository Culturas { get; }

        IEmpresaRepository Empresas { get; }

        ILavouraRepository Lavouras { get; }
    }
}
