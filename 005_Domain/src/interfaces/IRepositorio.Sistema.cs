/*
 * The five access-permission repositories here work alike: ListaPermissoesDoUsuario reads a user's
 * set, and SalvaPermissoesDoUsuario makes the given list the whole set, adding entries with Id 0
 * and removing the user's other entries. The rest of the group adds e-mail accounts, files,
 * permission versions, approvals, payables, CFOP codes and service measurements.
 */
namespace Domain.interfaces
{
    /// <summary>
    /// Repositories of the administration: e-mail accounts, documents, the users' access
    /// permissions, permission versions, approvals and payables.
    /// </summary>
    public partial interface IRepositorio
    {
        IContaDeEmailRepository ContasDeEmails { get; }

        IArquivoRepository Arquivos { get; }

        IPermissaoDeAcessoAEmpresaRepository PermissoesDeAcessoAEmpresas { get; }

        IPermissaoDeAcessoACentroDeCustosRepository PermissoesDeAcessoACentrosDeCustos { get; }

        IPermissaoDeAcessoAUnidadeDeNegocioRepository PermissoesDeAcessoAUnidadesDeNegocios { get; }

        IPermissaoDeAcessoANaturezaDeOperacaoRepository PermissoesDeAcessoANaturezasDeOperacoes { get; }

        IVersaoDePermissaoPorFuncionalidadeRepository VersoesDePermissoesPorFuncionalidade { get; }

        IAprovacaoRepository Aprovacoes { get; }

        IContaAPagarRepository ContasAPagar { get; }

        ICfopRepository Cfops { get; }

        IMedicaoDeServicoRepository MedicoesDeServicos { get; }

        /// <summary>
        /// Listed apart from the other four, but it follows the same save rule.
        /// </summary>
        IPermissaoDeAcessoAContaCorrenteRepository PermissoesDeAcessoAContasCorrentes { get; }
    }
}
