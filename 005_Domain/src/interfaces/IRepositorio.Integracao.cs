/*
 * Adds the system parameters and one integration's events and parameters to the unit of work.
 */
namespace Domain.interfaces
{
    public partial interface IRepositorio
    {
        IParametroDeSistemaRepository ParametrosDeSistema { get; }

        IEventoBRANELORSmartRepository EventosBRANELORSmart { get; }

        IParametrosDeIntegracaoBRANELORSmartRepository ParametrosDeIntegracaoBRANELORSmart { get; }
    }
}
