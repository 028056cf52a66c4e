/*
 * Gives Repositorio the fleet-related repositories: scheduled maintenance, fuel fillings, advances
 * to suppliers, advance accounts, EventosNuntec and ParametrosDeIntegracaoNuntec. Each property is
 * a lazy getter over a private field, so a repository exists only after its property is first
 * read, and it is then reused for as long as this Repositorio lives.
 */
using DataAccess.Repository;
using Domain.interfaces;

namespace DataAccess.Context
{
    public partial class Repositorio
    {
        private ManutencaoAgendadaRepository manutencoesAgendadas;
        private AbastecimentoDeCombustivelRepository abastecimentosDeCombustiveis;
        /// <summary>
        /// Supplier advances and advance accounts are kept in separate fields, so reading
        /// AdiantamentosAFornecedores does not create the ContasDeAdiantamento repository, and vice
        /// versa.
        /// </summary>
        private AdiantamentoAFornecedorRepository adiantamentosAFornecedores;
        private ContaDeAdiantamentoRepository contasDeAdiantamento;
        private EventoNuntecRepository eventosNuntec;
        private ParametrosDeIntegracaoNuntecRepository parametrosDeIntegracaoNuntec;

        public IManutencaoAgendadaRepository ManutencoesAgendadas
        {
            get
            {
                return manutencoesAgendadas ?? (manutencoesAgendadas = new ManutencaoAgendadaRepository());
            }
        }

        public IAbastecimentoDeCombustivelRepository AbastecimentosDeCombustiveis
        {
            get
            {
                return abastecimentosDeCombustiveis ?? (abastecimentosDeCombustiveis = new AbastecimentoDeCombustivelRepository());
            }
        }

        public IAdiantamentoAFornecedorRepository AdiantamentosAFornecedores
        {
            get
            {
                return adiantamentosAFornecedores ?? (adiantamentosAFornecedores = new AdiantamentoAFornecedorRepository());
            }
        }

        public IContaDeAdiantamentoRepository ContasDeAdiantamento
        {
            get
            {
                return contasDeAdiantamento ?? (contasDeAdiantamento = new ContaDeAdiantamentoRepository());
            }
        }

        public IEventoNuntecRepository EventosNuntec
        {
            get
            {
                return eventosNuntec ?? (eventosNuntec = new EventoNuntecRepository());
            }
        }

        public IParametrosDeIntegracaoNuntecRepository ParametrosDeIntegracaoNuntec
        {
            get
            {
                // Each distinct Repositorio object builds its own
                // ParametrosDeIntegracaoNuntecRepository, because the cache is this instance field
                // and not a static one.
                return parametrosDeIntegracaoNuntec ?? (parametrosDeIntegracaoNuntec = new ParametrosDeIntegracaoNuntecRepository());
            }
        }
    }
}
