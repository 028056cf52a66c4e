/*
 * Holds string constants whose values equal their own names, so BindingHelper.Id is the same text
 * as nameof(Id) on an entity. Because they are const, each value is copied into the calling
 * assemblies at compile time, and changing one means rebuilding those callers.
 */
namespace Domain.helper
{
    /// <summary>
    /// Property names of the mapped entities, passed by their setters to the change notification.
    /// </summary>
    public static class BindingHelper
    {
        public const string Comentarios = "Comentarios";
        public const string Dados = "Dados";
        public const string DadosOriginais = "DadosOriginais";
        /// <summary>
        /// This is spelled DataDeReferencia, unlike the PartidaContabil property DataReferencia, so
        /// it cannot stand in for that property's name.
        /// </summary>
        public const string DataDeReferencia = "DataDeReferencia";
        public const string DataEHora = "DataEHora";
        public const string DataFinal = "DataFinal";
        public const string DataInicial = "DataInicial";
        public const string Excecoes = "Excecoes";
        public const string Id = "Id";
        public const string IdEmbaladeira = "IdEmbaladeira";
        public const string IdLocal = "IdLocal";
        public const string IdOrigem = "IdOrigem";
        public const string IdProcesso = "IdProcesso";
        public const string IdServicoIss = "IdServicoIss";
        public const string IdServicoNbs = "IdServicoNbs";
        public const string IdUsuario = "IdUsuario";
        public const string Nome = "Nome";
        public const string Numero = "Numero";
        public const string NumeroDeExcecoes = "NumeroDeExcecoes";
        public const string NumeroDeItens = "NumeroDeItens";
        public const string NumeroDeSucessos = "NumeroDeSucessos";
        public const string Operacao = "Operacao";
        public const string Origem = "Origem";
        public const string ProducaoKg = "ProducaoKg";
        public const string Situacao = "Situacao";
        /// <summary>
        /// This matches the name that the entities' TimeStamp setters raise.
        /// </summary>
        public const string TimeStamp = "TimeStamp";
    }
}
