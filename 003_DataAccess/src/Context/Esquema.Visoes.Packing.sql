-- Views of the packing area that read tables of areas whose scripts run after Esquema.Packing.sql
-- (fields, plots, farms, agricultural years). Same rules as Esquema.sql.

-- Share of each field in the raw material of a production order: the field's net weight
-- received for the order over the order's whole net weight received.
CREATE VIEW [view_proporcaoDaLavouraNaOrdemPacking] AS
SELECT [entrada].[IdOrdemDeProducao],
       [entrada].[IdLavoura],
       CONVERT(decimal(18,6), SUM([entrada].[PesoLiquido])) / (SELECT SUM([todas].[PesoLiquido]) FROM [EntradaDeMateriaPrimaPacking] [todas] WHERE [todas].[IdOrdemDeProducao] = [entrada].[IdOrdemDeProducao]) AS [Proporcao]
FROM [EntradaDeMateriaPrimaPacking] [entrada]
WHERE [entrada].[PesoLiquido] > 0
GROUP BY [entrada].[IdOrdemDeProducao], [entrada].[IdLavoura]
GO

-- Packing production by field (ProducaoPackingDBView): one row per field that sent raw material
-- to the packing houses, with its year, harvest, farm, plot, area and variety, the first and last
-- day it sent grapes, the net kg it sent, and its share (view_proporcaoDaLavouraNaOrdemPacking)
-- of each order's discards and of the kg packed, by the category of the packed product
-- (CategoriaDeProdutoPacking: PREMIUM, CAT 1, CAT 2, CAT 3; none or SEM CATEGORIA).
CREATE VIEW [view_producaoPacking] AS
SELECT [ano].[AnoFormatado] AS [Ano],
       [lavoura].[Safra],
       [fazenda].[Nome] AS [NomeDaFazenda],
       [talhao].[Codigo] AS [CodigoDoTalhao],
       [lavoura].[Area] AS [AreaDaLavoura],
       [variedade].[Nome] AS [NomeDaVariedade],
       [variedade].[Ciclo] AS [CicloDaVariedade],
       [entradas].[MenorDataDeColheita],
       [entradas].[MaiorDataDeColheita],
       [entradas].[MateriaPrima],
       (SELECT SUM([descarte].[DescartePreLimpeza] * [proporcao].[Proporcao]) FROM [DescarteDeMateriaPrimaPacking] [descarte] INNER JOIN [view_proporcaoDaLavouraNaOrdemPacking] [proporcao] ON [proporcao].[IdOrdemDeProducao] = [descarte].[IdOrdemDeProducao] WHERE [proporcao].[IdLavoura] = [lavoura].[Id]) AS [DescarteDePreLimpeza],
       (SELECT SUM([descarte].[DescarteDeColheita] * [proporcao].[Proporcao]) FROM [DescarteDeMateriaPrimaPacking] [descarte] INNER JOIN [view_proporcaoDaLavouraNaOrdemPacking] [proporcao] ON [proporcao].[IdOrdemDeProducao] = [descarte].[IdOrdemDeProducao] WHERE [proporcao].[IdLavoura] = [lavoura].[Id]) AS [DescarteDeColheita],
       (SELECT SUM([descarte].[DescarteDeEmbalamento] * [proporcao].[Proporcao]) FROM [DescarteDeMateriaPrimaPacking] [descarte] INNER JOIN [view_proporcaoDaLavouraNaOrdemPacking] [proporcao] ON [proporcao].[IdOrdemDeProducao] = [descarte].[IdOrdemDeProducao] WHERE [proporcao].[IdLavoura] = [lavoura].[Id]) AS [DescarteDeEmbalamento],
       (SELECT SUM([pallet].[Volume] * [proporcao].[Proporcao]) FROM [PalletDaProducaoPacking] [pallet] INNER JOIN [view_proporcaoDaLavouraNaOrdemPacking] [proporcao] ON [proporcao].[IdOrdemDeProducao] = [pallet].[IdOrdemDeProducao] INNER JOIN [FichaTecnicaPacking] [ficha] ON [ficha].[Id] = [pallet].[IdFichaTecnica] LEFT JOIN [CategoriaDeProdutoPacking] [categoria] ON [categoria].[IdItemDeEstoque] = [ficha].[IdProduto] WHERE [proporcao].[IdLavoura] = [lavoura].[Id] AND ([categoria].[Categoria] IS NULL OR [categoria].[Categoria] = 'SEM CATEGORIA')) AS [EmbaladoSemCategoria],
       (SELECT SUM([pallet].[Volume] * [proporcao].[Proporcao]) FROM [PalletDaProducaoPacking] [pallet] INNER JOIN [view_proporcaoDaLavouraNaOrdemPacking] [proporcao] ON [proporcao].[IdOrdemDeProducao] = [pallet].[IdOrdemDeProducao] INNER JOIN [FichaTecnicaPacking] [ficha] ON [ficha].[Id] = [pallet].[IdFichaTecnica] INNER JOIN [CategoriaDeProdutoPacking] [categoria] ON [categoria].[IdItemDeEstoque] = [ficha].[IdProduto] WHERE [proporcao].[IdLavoura] = [lavoura].[Id] AND [categoria].[Categoria] = 'PREMIUM') AS [EmbaladoPremium],
       (SELECT SUM([pallet].[Volume] * [proporcao].[Proporcao]) FROM [PalletDaProducaoPacking] [pallet] INNER JOIN [view_proporcaoDaLavouraNaOrdemPacking] [proporcao] ON [proporcao].[IdOrdemDeProducao] = [pallet].[IdOrdemDeProducao] INNER JOIN [FichaTecnicaPacking] [ficha] ON [ficha].[Id] = [pallet].[IdFichaTecnica] INNER JOIN [CategoriaDeProdutoPacking] [categoria] ON [categoria].[IdItemDeEstoque] = [ficha].[IdProduto] WHERE [proporcao].[IdLavoura] = [lavoura].[Id] AND [categoria].[Categoria] = 'CAT 1') AS [EmbaladoCat1],
       (SELECT SUM([pallet].[Volume] * [proporcao].[Proporcao]) FROM [PalletDaProducaoPacking] [pallet] INNER JOIN [view_proporcaoDaLavouraNaOrdemPacking] [proporcao] ON [proporcao].[IdOrdemDeProducao] = [pallet].[IdOrdemDeProducao] INNER JOIN [FichaTecnicaPacking] [ficha] ON [ficha].[Id] = [pallet].[IdFichaTecnica] INNER JOIN [CategoriaDeProdutoPacking] [categoria] ON [categoria].[IdItemDeEstoque] = [ficha].[IdProduto] WHERE [proporcao].[IdLavoura] = [lavoura].[Id] AND [categoria].[Categoria] = 'CAT 2') AS [EmbaladoCat2],
       (SELECT SUM([pallet].[Volume] * [proporcao].[Proporcao]) FROM [PalletDaProducaoPacking] [pallet] INNER JOIN [view_proporcaoDaLavouraNaOrdemPacking] [proporcao] ON [proporcao].[IdOrdemDeProducao] = [pallet].[IdOrdemDeProducao] INNER JOIN [FichaTecnicaPacking] [ficha] ON [ficha].[Id] = [pallet].[IdFichaTecnica] INNER JOIN [CategoriaDeProdutoPacking] [categoria] ON [categoria].[IdItemDeEstoque] = [ficha].[IdProduto] WHERE [proporcao].[IdLavoura] = [lavoura].[Id] AND [categoria].[Categoria] = 'CAT 3') AS [EmbaladoCat3]
FROM [Lavoura] [lavoura]
INNER JOIN (SELECT [entrada].[IdLavoura],
                   MIN([entrada].[DataDaEntrada]) AS [MenorDataDeColheita],
                   MAX([entrada].[DataDaEntrada]) AS [MaiorDataDeColheita],
                   SUM([entrada].[PesoLiquido]) AS [MateriaPrima]
            FROM [EntradaDeMateriaPrimaPacking] [entrada]
            GROUP BY [entrada].[IdLavoura]) [entradas] ON [entradas].[IdLavoura] = [lavoura].[Id]
LEFT JOIN [AnoAgricola] [ano] ON [ano].[Id] = [lavoura].[IdAnoAgricola]
LEFT JOIN [Fazenda] [fazenda] ON [fazenda].[Id] = [lavoura].[IdFazenda]
LEFT JOIN [Talhao] [talhao] ON [talhao].[Id] = [lavoura].[IdTalhao]
LEFT JOIN [Variedade] [variedade] ON [variedade].[Id] = [lavoura].[IdVariedade]
GO
