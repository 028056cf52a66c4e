/*
 * Adds seven lazily created repositories to Repositorio: reception cost tables, livestock
 * locations, crop years, accounting entries, weighings, business units and storage costs. Each
 * getter tests its field with the null-coalescing operator and, only when it is null, constructs
 * the repository without arguments and stores it, so repeated reads within one Repositorio share a
 * single instance.
 */
using DataAccess.Repository;
using Domain.interfaces;

namespace DataAccess.Context
{
    /// <summary>
    /// Repositories of the grain, management accounting and feed areas.
    /// </summary>
    public partial class Repositorio
    {
        /// <summary>
        /// Has no initializer, so it is null until TabelasDeCustosDeRecepcao is first read.
        /// </summary>
        private TabelaDeCustosDeRecepcaoRepository tabelasDeCustosDeRecepcao;
        private LocalDePecuariaRepository locaisDePecuaria;
        private AnoAgricolaRepository anosAgricolas;
        private LancamentoContabilRepository lancamentosContabeis;
        private PesagemRepository pesagens;
        private UnidadeDeNegocioRepository unidadesDeNegocio;
        private CustoDeArmazenagemRepository custosDeArmazenagem;

        public ITabelaDeCustosDeRecepcaoRepository TabelasDeCustosDeRecepcao
        {
            get
            {
                return tabelasDeCustosDeRecepcao ?? (tabelasDeCustosDeRecepcao = new TabelaDeCustosDeRecepcaoRepository());
            }
        }

        public ILocalDePecuariaRepository LocaisDePecuaria
        {
            get
            {
                return locaisDePecuaria ?? (locaisDePecuaria = new LocalDePecuariaRepository());
            }
        }

        public IAnoAgricolaRepository AnosAgricolas
        {
            get
            {
                return anosAgricolas ?? (anosAgricolas = new AnoAgricolaRepository());
            }
        }

        public ILancamentoContabilRepository LancamentosContabeis
        {
            get
            {
                // Two reads of LancamentosContabeis return the same object, so whatever that
                // repository keeps between calls is seen by both callers.
                return lancamentosContabeis ?? (lancamentosContabeis = new LancamentoContabilRepository());
            }
        }

        public IPesagemRepository Pesagens
        {
            get
            {
                // Returns IPesagemRepository rather than the concrete PesagemRepository, so
                // callers depend only on the interface while this getter decides which class is
                // built.
                return pesagens ?? (pesagens = new PesagemRepository());
            }
        }

        public IUnidadeDeNegocioRepository UnidadesDeNegocio
        {
            get
            {
                return unidadesDeNegocio ?? (unidadesDeNegocio = new UnidadeDeNegocioRepository());
            }
        }

        public ICustoDeArmazenagemRepository CustosDeArmazenagem
        {
            get
            {
                return custosDeArmazenagem ?? (custosDeArmazenagem = new CustoDeArmazenagemRepository());
            }
        }
    }
}
