/*
 * Gives Repositorio twelve purchasing repositories, each in its own instance field with a
 * read-only property that returns it as its Domain.interfaces interface. Each property builds its
 * repository with the parameterless constructor on the first read. It stores the repository in its
 * field and returns that same object on every later read of the same Repositorio. No call order is
 * needed, and a repository whose property is never read is never built.
 */
using DataAccess.Repository;
using Domain.interfaces;

namespace DataAccess.Context
{
    public partial class Repositorio
    {
        /// <summary>
        /// Each field starts null and is set only by its property below; because the fields belong
        /// to the instance, two Repositorio objects never share a repository object.
        /// </summary>
        private EventoDFeRepository eventosDFe;
        private ControleNsuRepository controlesNsu;
        private NotaFiscalDeCompraRepository notasFiscaisDeCompra;
        private OrdemDeCompraRepository ordensDeCompras;
        private RequisicaoDeCompraRepository requisicoesDeCompras;
        private VersaoDeRequisicaoDeCompraRepository versoesDeRequisicoesDeCompras;
        private ResumoNFeRepository resumosNFes;
        private TransacaoRealizadaRepository transacoesRealizadas;
        private MapaDeCotacoesRepository mapasDeCotacoes;
        private IntegracaoDeNotaFiscalDeFornecedorRepository integracoesDeNotasFiscaisDeFornecedores;
        private DocumentoEmMoedaEstrangeiraRepository documentosEmMoedaEstrangeira;
        private PastaRepository pastas;

        /// <summary>
        /// The ?? returns the stored repository when there is one; otherwise the assignment stores
        /// the new one and its value is what gets returned, so one expression both builds and keeps
        /// it.
        /// </summary>
        public IEventoDFeRepository EventosDFe
        {
            get
            {
                return eventosDFe ?? (eventosDFe = new EventoDFeRepository());
            }
        }

        public IControleNsuRepository ControlesNsu
        {
            get
            {
                return controlesNsu ?? (controlesNsu = new ControleNsuRepository());
            }
        }

        /// <summary>
        /// Nothing is passed to the constructor here, so the repository receives no state from this
        /// Repositorio.
        /// </summary>
        public INotaFiscalDeCompraRepository NotasFiscaisDeCompra
        {
            get
            {
                return notasFiscaisDeCompra ?? (notasFiscaisDeCompra = new NotaFiscalDeCompraRepository());
            }
        }

        public IOrdemDeCompraRepository OrdensDeCompras
        {
            get
            {
                return ordensDeCompras ?? (ordensDeCompras = new OrdemDeCompraRepository());
            }
        }

        public IRequisicaoDeCompraRepository RequisicoesDeCompras
        {
            get
            {
                return requisicoesDeCompras ?? (requisicoesDeCompras = new RequisicaoDeCompraRepository());
            }
        }

        public IVersaoDeRequisicaoDeCompraRepository VersoesDeRequisicoesDeCompras
        {
            get
            {
                return versoesDeRequisicoesDeCompras ?? (versoesDeRequisicoesDeCompras = new VersaoDeRequisicaoDeCompraRepository());
            }
        }

        public IResumoNFeRepository ResumosNFes
        {
            get
            {
                return resumosNFes ?? (resumosNFes = new ResumoNFeRepository());
            }
        }

        public ITransacaoRealizadaRepository TransacoesRealizadas
        {
            get
            {
                return transacoesRealizadas ?? (transacoesRealizadas = new TransacaoRealizadaRepository());
            }
        }

        public IMapaDeCotacoesRepository MapasDeCotacoes
        {
            get
            {
                return mapasDeCotacoes ?? (mapasDeCotacoes = new MapaDeCotacoesRepository());
            }
        }

        public IIntegracaoDeNotaFiscalDeFornecedorRepository IntegracoesDeNotasFiscaisDeFornecedores
        {
            get
            {
                return integracoesDeNotasFiscaisDeFornecedores ?? (integracoesDeNotasFiscaisDeFornecedores = new IntegracaoDeNotaFiscalDeFornecedorRepository());
            }
        }

        public IDocumentoEmMoedaEstrangeiraRepository DocumentosEmMoedaEstrangeira
        {
            get
            {
                return documentosEmMoedaEstrangeira ?? (documentosEmMoedaEstrangeira = new DocumentoEmMoedaEstrangeiraRepository());
            }
        }

        /// <summary>
        /// Pastas follows the same pattern as the properties above: the first read builds the
        /// PastaRepository and stores it, and later reads return the stored one.
        /// </summary>
        public IPastaRepository Pastas
        {
            get
            {
                return pastas ?? (pastas = new PastaRepository());
            }
        }
    }
}
