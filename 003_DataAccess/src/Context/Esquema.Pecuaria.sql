-- The herd movements as the herd report reads them (MovimentoDeAnimalDBView): the animals and
-- weight of each movement on its entry or exit side, with the location, the lot and the company
-- of the transit permit (GTA).
CREATE VIEW [view_movimentoDeAnimal] AS
SELECT [movimento].[Id] AS [IdMovimentoDeRebanho],
       [movimento].[Data],
       [movimento].[IdEmpresa],
       [movimento].[IdLocal],
       [local].[Nome] AS [NomeDoLocal],
       [movimento].[IdLote],
       [lote].[Numero] AS [NumeroDoLote],
       [movimento].[IdTipoDeMovimento],
       [movimento].[Natureza],
       [movimento].[NumeroDaGTA],
       [movimento].[IdEmpresaGTA],
       [empresaGTA].[Nome] AS [NomeDaEmpresaGTA],
       [movimento].[NumeroDocumento],
       [movimento].[IdTransferencia],
       [movimento].[IdPesagemVacinacao],
       CASE WHEN [movimento].[Natureza] = 'ENTRADA' THEN [movimento].[NumeroDeAnimais] ELSE 0 END AS [NumeroDeAnimaisEntrada],
       CASE WHEN [movimento].[Natureza] = 'SAIDA' THEN [movimento].[NumeroDeAnimais] ELSE 0 END AS [NumeroDeAnimaisSaida],
       CASE WHEN [movimento].[Natureza] = 'ENTRADA' THEN ISNULL([movimento].[Peso], 0) ELSE 0 END AS [PesoEntrada],
       ISNULL([movimento].[GanhoDePeso], 0) AS [GanhoDePeso],
       CASE WHEN [movimento].[Natureza] = 'SAIDA' THEN ISNULL([movimento].[Peso], 0) ELSE 0 END AS [PesoSaida]
FROM [MovimentoDeRebanho] [movimento]
INNER JOIN [LocalDePecuaria] [local] ON [local].[Id] = [movimento].[IdLocal]
INNER JOIN [LoteDeAnimais] [lote] ON [lote].[Id] = [movimento].[IdLote]
LEFT JOIN [Empresa] [empresaGTA] ON [empresaGTA].[Id] = [movimento].[IdEmpresaGTA]
GO
