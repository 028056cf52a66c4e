-- Agricultural planning: farms, plots, planted fields, field operations, service contracts,
-- estimated product costs and financing categories. Same rules as Esquema.sql: one object per
-- batch, run only when the object is missing.

-- Farms. Ativa is an integer flag (1 = active), as the readers compare it.
CREATE TABLE [Fazenda] (
    [Id] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [IdEmpresa] int NOT NULL,
    [Nome] nvarchar(100) NOT NULL,
    [IdUnidadeDeNegocio] int NOT NULL,
    [Ativa] int NOT NULL,
    [InscricaoEstadual] nvarchar(20) NULL,
    [TimeStamp] rowversion NOT NULL
)
GO

-- Plots of a farm, per agricultural year.
CREATE TABLE [Talhao] (
    [Id] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [IdAnoAgricola] int NOT NULL,
    [IdFazenda] int NOT NULL REFERENCES [Fazenda] ([Id]),
    [Codigo] nvarchar(20) NOT NULL,
    [Nome] nvarchar(100) NULL,
    [AreaUtil] decimal(18,4) NOT NULL,
    [TeorDeArgila] int NULL,
    [TimeStamp] rowversion NOT NULL
)
GO

-- Planted fields: one crop on one plot in one agricultural year and season, with its cost centre.
CREATE TABLE [Lavoura] (
    [Id] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [IdAnoAgricola] int NOT NULL,
    [Safra] nvarchar(20) NOT NULL,
    [IdFazenda] int NOT NULL REFERENCES [Fazenda] ([Id]),
    [IdTalhao] int NOT NULL REFERENCES [Talhao] ([Id]),
    [IdCentroDeCusto] int NOT NULL,
    [Area] decimal(18,4) NOT NULL,
    [OrdemDePlantio] int NOT NULL,
    [TipoDeCultura] nvarchar(50) NULL,
    [IdCultura] int NOT NULL,
    [IdVariedade] int NULL REFERENCES [Variedade] ([Id]),
    [Populacao] int NOT NULL,
    [Pms] int NOT NULL,
    [Germinacao] int NULL,
    [CoeficienteDeAjuste] decimal(18,4) NOT NULL,
    [QuantidadeUnitariaDeSementes] decimal(18,4) NOT NULL,
    [QuantidadeTotalDeSementes] decimal(18,4) NOT NULL,
    [Produtividade] decimal(18,4) NOT NULL,
    [IdEmpresa] int NOT NULL,
    [Situacao] bit NOT NULL,
    [PercentagemColhida] decimal(18,4) NOT NULL,
    [DataDePlantioInicial] datetime NULL,
    [DataDePlantioFinal] datetime NULL,
    [DataMedia] datetime NULL,
    [TimeStamp] rowversion NOT NULL
)
GO

-- Field operations (sowing, spraying, harvest...). The name is unique.
CREATE TABLE [OperacaoAgricola] (
    [Id] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [Nome] nvarchar(100) NOT NULL UNIQUE,
    [IdUnidadeDeMedida] int NOT NULL,
    [Ativa] bit NOT NULL,
    [TimeStamp] rowversion NOT NULL
)
GO

-- Contracts of agricultural services with a supplier.
CREATE TABLE [ContratoDeServicoAgricola] (
    [Id] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [IdEmpresa] int NOT NULL,
    [IdFornecedor] int NOT NULL,
    [NumeroContrato] nvarchar(50) NULL,
    [DataInicio] datetime NOT NULL,
    [DataTermino] datetime NOT NULL,
    [Observacao] nvarchar(max) NULL,
    [Situacao] nvarchar(20) NULL,
    [TimeStamp] rowversion NOT NULL
)
GO

-- Operations of a service contract. An operation still named by a contract cannot be deleted.
CREATE TABLE [OperacaoDeContratoDeServicoAgricola] (
    [Id] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [IdContratoDeServicoAgricola] int NOT NULL REFERENCES [ContratoDeServicoAgricola] ([Id]) ON DELETE CASCADE,
    [IdOperacaoAgricola] int NOT NULL REFERENCES [OperacaoAgricola] ([Id]),
    [IdCultura] int NOT NULL,
    [IdUnidadeDeMedida] int NOT NULL,
    [Quantidade] decimal(18,4) NOT NULL,
    [Valor] decimal(18,4) NOT NULL,
    [ValorTotal] decimal(18,4) NOT NULL,
    [TimeStamp] rowversion NOT NULL
)
GO

-- Estimated unit cost of a product per agricultural year and season. The key is not generated
-- by the database (IdProvider hands it out).
CREATE TABLE [CustoEstimadoDeProdutoAgricola] (
    [Id] int NOT NULL PRIMARY KEY,
    [IdAnoAgricola] int NOT NULL,
    [IdProduto] int NOT NULL,
    [Safra] nvarchar(20) NOT NULL,
    [CustoUnitario] decimal(18,4) NOT NULL,
    [TimeStamp] rowversion NOT NULL
)
GO

-- Categories of loans and financings.
CREATE TABLE [CategoriaDeFinanciamento] (
    [Id] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [Nome] nvarchar(100) NOT NULL,
    [TimeStamp] rowversion NOT NULL
)
GO
