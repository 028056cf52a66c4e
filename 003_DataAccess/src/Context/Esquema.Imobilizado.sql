-- The fixed assets (Domain.Imobilizado): categories, items, meter resets, maintenances and
-- depreciations. Same rules as Esquema.sql: one CREATE TABLE per batch.

-- Categories of items; ConsomeCombustivel is the technical parameter that makes the category's
-- machines and equipment fuel consumers.
CREATE TABLE [CategoriaDeImobilizado] (
    [Id] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [Nome] nvarchar(100) NOT NULL,
    [ConsomeCombustivel] bit NOT NULL,
    [TimeStamp] rowversion NOT NULL
)
GO

-- The items of the fixed assets; IdItemPai makes an item a component of another. VidaUtil is in
-- years, TaxaDeValorResidual a percentage of ValorDeAquisicao, FrequenciaDeDepreciacao MENSAL or
-- ANUAL.
CREATE TABLE [ItemDeImobilizado] (
    [Id] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [Descricao] nvarchar(150) NOT NULL,
    [CodigoDeFrota] nvarchar(30) NULL,
    [IdCategoria] int NULL,
    [IdEmpresa] int NOT NULL,
    [IdUnidadeDeNegocio] int NULL,
    [IdCentroDeCusto] int NULL,
    [IdProprietario] int NULL,
    [IdItemPai] int NULL,
    [Ativo] bit NOT NULL,
    [DataDeAquisicao] datetime NULL,
    [ValorDeAquisicao] decimal(18,2) NOT NULL,
    [TaxaDeValorResidual] decimal(18,4) NOT NULL,
    [VidaUtil] int NULL,
    [FrequenciaDeDepreciacao] nvarchar(10) NULL,
    [IdCentroDeCustoDepreciacao] int NULL,
    [IdContaDebitoDepreciacao] int NULL,
    [IdContaCreditoDepreciacao] int NULL,
    [TimeStamp] rowversion NOT NULL
)
GO

-- The dates from which an item's hour meter or odometer restarted at zero.
CREATE TABLE [ZeramentoDeHorimetroOdometro] (
    [Id] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [IdItemDeImobilizado] int NOT NULL,
    [DataDeReferencia] datetime NOT NULL,
    [TimeStamp] rowversion NOT NULL
)
GO

-- Maintenances of the fixed assets entered by hand.
CREATE TABLE [ManutencaoDeAtivoFixo] (
    [Id] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [IdItemDeImobilizado] int NOT NULL,
    [Data] datetime NOT NULL,
    [IdAnoAgricola] int NOT NULL,
    [IdFazenda] int NULL,
    [TipoDeManutencao] nvarchar(50) NULL,
    [Especificacoes] nvarchar(500) NULL,
    [Especialidade] nvarchar(50) NULL,
    [LeituraHorimetro] decimal(18,2) NULL,
    [IdItemDeEstoque] int NULL,
    [Quantidade] decimal(18,4) NULL,
    [IdUnidadeDeMedida] int NULL,
    [ValorLiquido] decimal(18,2) NULL,
    [IdFornecedor] int NULL,
    [Documento] nvarchar(50) NULL,
    [NumeroDoDocumento] nvarchar(30) NULL,
    [NumeroOS] nvarchar(30) NULL,
    [TimeStamp] rowversion NOT NULL
)
GO

-- The accounted depreciations of the items; each has its entry (LancamentoContabil, Origem
-- 'Depreciacao').
CREATE TABLE [DepreciacaoDeItemDeImobilizado] (
    [Id] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [IdItemDeImobilizado] int NOT NULL,
    [IdAnoAgricola] int NOT NULL,
    [DataDeReferencia] datetime NOT NULL,
    [Valor] decimal(18,2) NOT NULL,
    [TimeStamp] rowversion NOT NULL
)
GO
