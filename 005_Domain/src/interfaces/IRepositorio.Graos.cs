/*
 * Grain-area repositories of the unit of work: reception cost tables, livestock locations, harvest
 * years, accounting postings, weighings, business units and storage costs.
 */
namespace Domain.interfaces
{
    /// <summary>
    /// Repositories of the grain, management accounting and feed areas.
    /// </summary>
    public partial interface IRepositorio
    {
        ITabelaDeCustosDeRecepcaoRepository TabelasDeCustosDeRecepcao { get; }

        ILocalDePecuariaRepository LocaisDePecuaria { get; }

        IAnoAgricolaRepository AnosAgricolas { get; }

        ILancamentoContabilRepository LancamentosContabeis { get; }

        IPesagemRepository Pesagens { get; }

        IUnidadeDeNegocioRepository UnidadesDeNegocio { get; }

        ICustoDeArmazenagemRepository CustosDeArmazenagem { get; }
    }
}
