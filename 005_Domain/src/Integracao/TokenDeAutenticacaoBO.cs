namespace Domain.Integracao
{
    /// <summary>
    /// A token that an integrator sends instead of a login, and the company database it gives
    /// access to.
    /// </summary>
    public class TokenDeAutenticacaoBO : BasicBO
    {
        public string Token { get; set; }

        public string NomeDoBancoDeDados { get; set; }
    }
}
