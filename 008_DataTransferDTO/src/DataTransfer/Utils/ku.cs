namespace DataTransfer.Utils
{
    /// <summary>
    /// Nomes das propriedades de TributosDaFolhaDTO, usados nas notificações de alteração.
    /// </summary>
    internal static class ku
    {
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
