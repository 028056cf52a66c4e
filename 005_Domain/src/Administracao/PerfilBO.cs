namespace Domain.Administracao
{
    /// <summary>
    /// A user profile; the permissions per feature (PermissaoPorFuncionalidadeBO) are given to
    /// profiles.
    /// </summary>
    public class PerfilBO : BasicBO
    {
        public string Nome { get; set; }
    }
}
