/*
 * Exposes the planning repositories for agricultural operations, variable crop costs, input prices
 * and agricultural budget versions. Each getter constructs its repository on demand, with no
 * arguments, the first time the property is read, and then returns the stored instance, so several
 * calls within one unit of work share it.
 */
using DataAccess.Repository;
using Domain.interfaces;

namespace DataAccess.Context
{
    public partial class Repositorio
    {
        private OperacaoAgricolaRepository operacoesAgricolas;
        private CustoVariavelDeLavouraRepository custosVariaveisDeLavouras;
        private PrecoDeInsumoRepository precosDeInsumos;
        private VersaoDeOrcamentoAgricolaRepository versoesDeOrcamentosAgricolas;

        public IOperacaoAgricolaRepository OperacoesAgricolas
        {
            get
            {
                return operacoesAgricolas ?? (operacoesAgricolas = new OperacaoAgricolaRepository());
            }
        }

        public ICustoVariavelDeLavouraRepository CustosVariaveisDeLavouras
        {
            get
            {
                return custosVariaveisDeLavouras ?? (custosVariaveisDeLavouras = new CustoVariavelDeLavouraRepository());
            }
        }

        public IPrecoDeInsumoRepository PrecosDeInsumos
        {
            get
            {
                return precosDeInsumos ?? (precosDeInsumos = new PrecoDeInsumoRepository());
            }
        }

        public IVersaoDeOrcamentoAgricolaRepository VersoesDeOrcamentosAgricolas
        {
            get
            {
                // Budget versions get their own repository and field, independent of the price and
                // cost repositories above.
                return versoesDeOrcamentosAgricolas ?? (versoesDeOrcamentosAgricolas = new VersaoDeOrcamentoAgricolaRepository());
            }
        }
    }
}
