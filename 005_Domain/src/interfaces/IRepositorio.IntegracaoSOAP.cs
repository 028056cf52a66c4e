namespace Domain.interfaces
{
    /// <summary>
    /// IntegracaoService: the DORNEVO fleet integration and the data imports and exports.
    /// </summary>
    public partial interface IRepositorio
    {
        IParametrosDeIntegracaoFrotasRepository ParametrosDeIntegracaoFrotas { get; }
        ILeituraFrotasRepository LeiturasFrotas { get; }
        IImportacaoDeDadosRepository ImportacoesDeDados { get; }
        IExportacaoDeDadosRepository ExportacoesDeDados { get; }
    }
}
