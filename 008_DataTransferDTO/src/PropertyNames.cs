namespace DataTransfer.DTO
{
    /// <summary>
    /// Nomes das propriedades passados às notificações de alteração dos DTOs.
    /// </summary>
    internal static class PropertyNames
    {
        public const string IdOrdem = "IdOrdem";
        public const string IdItemDeEstoque = "IdItemDeEstoque";
        public const string ValorTotalBruto = "ValorTotalBruto";
        public const string ValorTotalDosDescontos = "ValorTotalDosDescontos";
        public const string ValorTotalLiquido = "ValorTotalLiquido";
    }
}
