/*
 * Crop planning repositories of the unit of work: agricultural operations, variable crop costs,
 * input prices and budget versions.
 */
namespace Domain.interfaces
{
    public partial interface IRepositorio
    {
        IOperacaoAgricolaRepository OperacoesAgricolas { get; }

        ICustoVariavelDeLavouraRepository CustosVariaveisDeLavouras { get; }

        IPrecoDeInsumoRepository PrecosDeInsumos { get; }

        IVersaoDeOrcamentoAgricolaRepository VersoesDeOrcamentosAgricolas { get; }
    }
}
