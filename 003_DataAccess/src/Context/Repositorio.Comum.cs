/*
 * Adds eight more repositories to Repositorio, each held in an instance field and exposed by a
 * read-only property typed as its Domain.interfaces interface. The first read of a property builds
 * the repository with its parameterless constructor and keeps it. Later reads of the same
 * Repositorio return that object, so any state a repository holds lasts as long as the
 * Repositorio.
 */
using DataAccess.Repository;
using Domain.interfaces;

namespace DataAccess.Context
{
    /// <summary>
    /// Repositories several areas share: customers and suppliers, storage contracts, the chart
    /// of accounts, the billing queue, profiles and their permissions, authorizations to post after
    /// the deadline and rural properties.
    /// </summary>
    public partial class Repositorio
    {
        /// <summary>
        /// Each field is null until its property is first read; the properties are the only code
        /// here that assigns these fields.
        /// </summary>
        private ClienteFornecedorRepository clientesFornecedores;
        private ContratoDeArmazenagemRepository contratosDeArmazenagem;
        private ContaContabilRepository contasContabeis;
        private FaturavelRepository faturaveis;
        private PerfilRepository perfis;
        private PermissaoPorFuncionalidadeRepository permissoesPorFuncionalidade;
        private AutorizacaoDeLancamentoForaDoPrazoRepository autorizacoesDeLancamentoForaDoPrazo;
        private ImovelRuralRepository imoveisRurais;

        /// <summary>
        /// Reads of ClientesFornecedores through one Repositorio reach one
        /// ClienteFornecedorRepository object; a new Repositorio starts with none and builds its
        /// own.
        /// </summary>
        public IClienteFornecedorRepository ClientesFornecedores
        {
            get
            {
                return clientesFornecedores ?? (clientesFornecedores = new ClienteFornecedorRepository());
            }
        }

        public IContratoDeArmazenagemRepository ContratosDeArmazenagem
        {
            get
            {
                return contratosDeArmazenagem ?? (contratosDeArmazenagem = new ContratoDeArmazenagemRepository());
            }
        }

        public IContaContabilRepository ContasContabeis
        {
            get
            {
                return contasContabeis ?? (contasContabeis = new ContaContabilRepository());
            }
        }

        public IFaturavelRepository Faturaveis
        {
            get
            {
                return faturaveis ?? (faturaveis = new FaturavelRepository());
            }
        }

        public IPerfilRepository Perfis
        {
            get
            {
                return perfis ?? (perfis = new PerfilRepository());
            }
        }

        public IPermissaoPorFuncionalidadeRepository PermissoesPorFuncionalidade
        {
            get
            {
                return permissoesPorFuncionalidade ?? (permissoesPorFuncionalidade = new PermissaoPorFuncionalidadeRepository());
            }
        }

        public IAutorizacaoDeLancamentoForaDoPrazoRepository AutorizacoesDeLancamentoForaDoPrazo
        {
            get
            {
                return autorizacoesDeLancamentoForaDoPrazo ?? (autorizacoesDeLancamentoForaDoPrazo = new AutorizacaoDeLancamentoForaDoPrazoRepository());
            }
        }

        public IImovelRuralRepository ImoveisRurais
        {
            get
            {
                // The last of the eight follows the same pattern: a null field is replaced by a
                // new ImovelRuralRepository, which is returned on this read and every later one.
                return imoveisRurais ?? (imoveisRurais = new ImovelRuralRepository());
            }
        }
    }
}
