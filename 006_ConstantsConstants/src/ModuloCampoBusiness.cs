/*
 * String constants, each equal to its own member name, so code can refer to a property through a
 * constant instead of repeating a literal. A value must stay identical to the property it stands
 * for: renaming a property without its constant leaves the two out of step, and the compiler
 * cannot catch it. The members are kept in alphabetical order.
 */
namespace Constants
{
    /// <summary>
    /// Property names of the agricultural planning business objects, reported by their setters.
    /// </summary>
    public static class ModuloCampoBusiness
    {
        public const string AreaInformada = "AreaInformada";
        public const string Ativa = "Ativa";
        public const string CoeficienteDeUso = "CoeficienteDeUso";
        public const string CustoPorUnidadeDeArea = "CustoPorUnidadeDeArea";
        public const string CustoVariavelTotal = "CustoVariavelTotal";
        /// <summary>
        /// Several names here, such as IdAnoAgricola or Nome, are shared by more than one business
        /// object, so one constant serves them all.
        /// </summary>
        public const string IdAnoAgricola = "IdAnoAgricola";
        public const string IdContaContabil = "IdContaContabil";
        public const string IdCultura = "IdCultura";
        public const string IdEmpresa = "IdEmpresa";
        public const string IdItemDeEstoque = "IdItemDeEstoque";
        public const string IdLavoura = "IdLavoura";
        public const string IdServico = "IdServico";
        public const string IdUnidadeDeNegocio = "IdUnidadeDeNegocio";
        public const string IdVersao = "IdVersao";
        public const string InscricaoEstadual = "InscricaoEstadual";
        public const string Nome = "Nome";
        public const string NumeroDeAplicacoes = "NumeroDeAplicacoes";
        public const string PrecoDeCompra = "PrecoDeCompra";
        public const string PrecoUnitario = "PrecoUnitario";
        public const string Safra = "Safra";
        public const string Sequencia = "Sequencia";
    }
}
