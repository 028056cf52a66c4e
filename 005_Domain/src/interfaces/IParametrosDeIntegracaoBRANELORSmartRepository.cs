/*
 * Contract to read and save one integration's parameter set; neither call takes a key.
 */
using Domain.BRANELORSmart;

namespace Domain.interfaces
{
    public interface IParametrosDeIntegracaoBRANELORSmartRepository
    {
        ParametrosDeIntegracaoBRANELORSmartBO ConsultaParametros();

        void SalvaParametros(ParametrosDeIntegracaoBRANELORSmartBO parametros);
    }
}
