/*
 * Reads and saves one FaixasDePesoDeIngredientesParaRacoesBO; neither call takes an id or key.
 */
using Domain.Racoes;

namespace Domain.interfaces
{
    public interface IFaixasDePesoDeIngredientesParaRacoesRepository
    {
        FaixasDePesoDeIngredientesParaRacoesBO ConsultaFaixas();

        void SalvaFaixas(FaixasDePesoDeIngredientesParaRacoesBO faixas);
    }
}
