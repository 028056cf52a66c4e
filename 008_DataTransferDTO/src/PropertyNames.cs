/*
 * Gathers, as compile-time constants visible only inside this assembly, the property names the
 * DTOs pass when they raise change notifications.
 */
namespace DataTransfer.DTO
{
    /// <summary>
    /// Nomes das propriedades passados às notificações de alteração dos DTOs.
    /// </summary>
    internal static class PropertyNames
    {
        /// <summary>
        /// Each value must equal its property's name exactly, because a listener matches the
        /// notification by this string. If a property is renamed and its constant is left
        /// unchanged, the notification goes out under the old name.
        /// </summary>
        public const string IdOrdem = "IdOrdem";
        public const string IdItemDeEstoque = "IdItemDeEstoque";
        public const string ValorTotalBruto = "ValorTotalBruto";
        public const string ValorTotalDosDescontos = "ValorTotalDosDescontos";
        public const string ValorTotalLiquido = "ValorTotalLiquido";
        public const string DataDeLancamento = "DataDeLancamento";
        public const string DataDeReferencia = "DataDeReferencia";
        public const string IdAnoAgricola = "IdAnoAgricola";
        public const string NomeDoAnoAgricola = "NomeDoAnoAgricola";
        public const string IdEmpresa = "IdEmpresa";
        public const string MatriculaCEI = "MatriculaCEI";
        public const string IdCentroDeCusto = "IdCentroDeCusto";
        public const string NomeDoCentroDeCusto = "NomeDoCentroDeCusto";
        public const string IdUnidadeDeNegocio = "IdUnidadeDeNegocio";
        public const string DataDeVencimento = "DataDeVencimento";
    }
}
