-- Views of the fixed assets that read tables of areas whose scripts run after
-- Esquema.Imobilizado.sql. Same rules as Esquema.sql.

-- The maintenances of the fixed assets (ManutencaoDeAtivoFixoDBView) with the names of their item,
-- category, year, business unit, farm, unit of measure and supplier.
CREATE VIEW [viewManutencaoDeAtivoFixo] AS
SELECT [manutencao].[Id],
       [manutencao].[IdItemDeImobilizado],
       [manutencao].[Data],
       [manutencao].[IdAnoAgricola],
       [manutencao].[IdFazenda],
       [manutencao].[IdUnidadeDeMedida],
       [manutencao].[IdFornecedor],
       [item].[Descricao],
       [item].[CodigoDeFrota],
       [categoria].[Nome] AS [Categoria],
       [manutencao].[LeituraHorimetro],
       [ano].[AnoFormatado],
       [unidade].[Nome] AS [UnidadeDeNegocio],
       [fazenda].[Nome] AS [Fazenda],
       [manutencao].[TipoDeManutencao],
       [manutencao].[Especificacoes],
       [manutencao].[Quantidade],
       [medida].[Abreviatura] AS [AbreviaturaDaUnidadeDeMedida],
       [manutencao].[ValorLiquido],
       [manutencao].[Especialidade],
       [manutencao].[Documento],
       [manutencao].[NumeroOS],
       [manutencao].[NumeroDoDocumento],
       [fornecedor].[Nome] AS [NomeDoFornecedor],
       [manutencao].[IdItemDeEstoque]
FROM [ManutencaoDeAtivoFixo] AS [manutencao]
INNER JOIN [ItemDeImobilizado] AS [item] ON [item].[Id] = [manutencao].[IdItemDeImobilizado]
LEFT JOIN [CategoriaDeImobilizado] AS [categoria] ON [categoria].[Id] = [item].[IdCategoria]
LEFT JOIN [AnoAgricola] AS [ano] ON [ano].[Id] = [manutencao].[IdAnoAgricola]
LEFT JOIN [UnidadeDeNegocio] AS [unidade] ON [unidade].[Id] = [item].[IdUnidadeDeNegocio]
LEFT JOIN [Fazenda] AS [fazenda] ON [fazenda].[Id] = [manutencao].[IdFazenda]
LEFT JOIN [UnidadeDeMedida] AS [medida] ON [medida].[Id] = [manutencao].[IdUnidadeDeMedida]
LEFT JOIN [ClienteFornecedor] AS [fornecedor] ON [fornecedor].[Id] = [manutencao].[IdFornecedor]
GO
