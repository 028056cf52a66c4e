/*
 * Plain string constants, each holding exactly its own name, so these property names can be used
 * as text.
 */
namespace Domain.Helper
{
    /// <summary>
    /// Property names of UnidadeDaFederacaoBO, reported by its setters.
    /// </summary>
    public static class UnidadeDaFederacaoMapping
    {
        /// <summary>
        /// A renamed property needs its string changed here too, or the two names no longer match.
        /// </summary>
        public const string Sigla = "Sigla";
        public const string Nome = "Nome";
        public const string IdCsrtNFeHomologacao = "IdCsrtNFeHomologacao";
        public const string IdCsrtNFeProducao = "IdCsrtNFeProducao";
        public const string CsrtNFeHomologacao = "CsrtNFeHomologacao";
        public const string CsrtNFeProducao = "CsrtNFeProducao";
    }
}
