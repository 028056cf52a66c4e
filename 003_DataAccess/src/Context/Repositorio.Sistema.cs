/*
 * Adds twelve repositories to Repositorio, among them Cfops, service measurements and
 * current-account access permissions besides those named in its summary. The properties use
 * expression bodies, but each one is the same lazy getter as the block-style ones: if the private
 * field is null, a new repository is built, stored and returned; otherwise the stored one is
 * returned.
 */
using DataAccess.Repository;
using Domain.interfaces;

namespace DataAccess.Context
{
    /// <summary>
    /// Repositories of the administration: e-mail accounts, documents, the users' access
    /// permissions, permission versions, approvals and payables.
    /// </summary>
    public partial class Repositorio
    {
        private ContaDeEmailRepository contasDeEmails;
        private ArquivoRepository arquivos;
        /// <summary>
        /// Access permissions are split by target: companies, cost centres, business units,
        /// operation natures and, further down, current accounts. Each target has its own field and
        /// repository.
        /// </summary>
        private PermissaoDeAcessoAEmpresaRepository permissoesDeAcessoAEmpresas;
        private PermissaoDeAcessoACentroDeCustosRepository permissoesDeAcessoACentrosDeCustos;
        private PermissaoDeAcessoAUnidadeDeNegocioRepository permissoesDeAcessoAUnidadesDeNegocios;
        private PermissaoDeAcessoANaturezaDeOperacaoRepository permissoesDeAcessoANaturezasDeOperacoes;
        private VersaoDePermissaoPorFuncionalidadeRepository versoesDePermissoesPorFuncionalidade;
        private AprovacaoRepository aprovacoes;
        private ContaAPagarRepository contasAPagar;
        private CfopRepository cfops;
        private MedicaoDeServicoRepository medicoesDeServicos;
        private PermissaoDeAcessoAContaCorrenteRepository permissoesDeAcessoAContasCorrentes;

        /// <summary>
        /// An expression-bodied property is read-only, so, like the block getters, it has no
        /// setter, and callers outside the class reach the field only through this expression.
        /// </summary>
        public IContaDeEmailRepository ContasDeEmails => contasDeEmails ?? (contasDeEmails = new ContaDeEmailRepository());

        public IArquivoRepository Arquivos => arquivos ?? (arquivos = new ArquivoRepository());

        public IPermissaoDeAcessoAEmpresaRepository PermissoesDeAcessoAEmpresas => permissoesDeAcessoAEmpresas ?? (permissoesDeAcessoAEmpresas = new PermissaoDeAcessoAEmpresaRepository());

        public IPermissaoDeAcessoACentroDeCustosRepository PermissoesDeAcessoACentrosDeCustos => permissoesDeAcessoACentrosDeCustos ?? (permissoesDeAcessoACentrosDeCustos = new PermissaoDeAcessoACentroDeCustosRepository());

        public IPermissaoDeAcessoAUnidadeDeNegocioRepository PermissoesDeAcessoAUnidadesDeNegocios => permissoesDeAcessoAUnidadesDeNegocios ?? (permissoesDeAcessoAUnidadesDeNegocios = new PermissaoDeAcessoAUnidadeDeNegocioRepository());

        public IPermissaoDeAcessoANaturezaDeOperacaoRepository PermissoesDeAcessoANaturezasDeOperacoes => permissoesDeAcessoANaturezasDeOperacoes ?? (permissoesDeAcessoANaturezasDeOperacoes = new PermissaoDeAcessoANaturezaDeOperacaoRepository());

        /// <summary>
        /// Permission versions by feature are held apart from the permissions themselves, so the
        /// permission repositories can be used without creating this one.
        /// </summary>
        public IVersaoDePermissaoPorFuncionalidadeRepository VersoesDePermissoesPorFuncionalidade => versoesDePermissoesPorFuncionalidade ?? (versoesDePermissoesPorFuncionalidade = new VersaoDePermissaoPorFuncionalidadeRepository());

        public IAprovacaoRepository Aprovacoes => aprovacoes ?? (aprovacoes = new AprovacaoRepository());

        public IContaAPagarRepository ContasAPagar => contasAPagar ?? (contasAPagar = new ContaAPagarRepository());

        public ICfopRepository Cfops => cfops ?? (cfops = new CfopRepository());

        public IMedicaoDeServicoRepository MedicoesDeServicos => medicoesDeServicos ?? (medicoesDeServicos = new MedicaoDeServicoRepository());

        public IPermissaoDeAcessoAContaCorrenteRepository PermissoesDeAcessoAContasCorrentes => permissoesDeAcessoAContasCorrentes ?? (permissoesDeAcessoAContasCorrentes = new PermissaoDeAcessoAContaCorrenteRepository());
    }
}
