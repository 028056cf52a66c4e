namespace Domain.Administracao
{
    /// <summary>
    /// The user may act for the company.
    /// </summary>
    public class PermissaoDeAcessoAEmpresaBO : BasicBO
    {
        public int IdUsuario { get; set; }
        public int IdEmpresa { get; set; }
    }

    /// <summary>
    /// The user may use the cost centre.
    /// </summary>
    public class PermissaoDeAcessoACentroDeCustosBO : BasicBO
    {
        public int IdUsuario { get; set; }
        public int IdCentroDeCustos { get; set; }
    }

    /// <summary>
    /// The user may act for the business unit.
    /// </summary>
    public class PermissaoDeAcessoAUnidadeDeNegocioBO : BasicBO
    {
        public int IdUsuario { get; set; }
        public int IdUnidadeDeNegocio { get; set; }
    }

    /// <summary>
    /// The user may use the operation nature.
    /// </summary>
    public class PermissaoDeAcessoANaturezaDeOperacaoBO : BasicBO
    {
        public int IdUsuario { get; set; }
        public int IdNatureza { get; set; }
    }

    /// <summary>
    /// The user may move the bank account.
    /// </summary>
    public class PermissaoDeAcessoAContaCorrenteBO : BasicBO
    {
        public int IdUsuario { get; set; }
        public int IdContaCorrente { get; set; }
    }
}
