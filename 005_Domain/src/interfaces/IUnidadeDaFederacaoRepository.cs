/*
 * Contract for federative units, looked up by id or by abbreviation, saved and deleted;
 * ConsultaUnidadeSemUsarCache is a second lookup by id.
 */
using Domain.Financeiro;

namespace Domain.interfaces
{
    public interface IUnidadeDaFederacaoRepository
    {
        UnidadeDaFederacaoBO ConsultaUnidade(int idUnidade);

        UnidadeDaFederacaoBO ConsultaUnidade(string sigla);

        UnidadeDaFederacaoBO ConsultaUnidadeSemUsarCache(int idUnidade);

        void SalvaUnidade(UnidadeDaFederacaoBO unidade);

        void ExcluiUnidade(int idUnidade);
    }
}
