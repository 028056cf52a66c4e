-- IntegracaoService (SOAP): the DORNEVO fleet integration (its parameters, accounting rules, read
-- runs and exceptions) and the registries of data imports and exports. Same rules as Esquema.sql:
-- one CREATE TABLE per batch.

-- The single row of the DORNEVO integration: the origin database (the fleet system JMK's) and
-- the company its purchases are accounted to.
CREATE TABLE [ParametrosDeIntegracaoFrotas] (
    [Id] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [IdEmpresa] int NULL,
    [Servidor] nvarchar(100) NULL,
    [BancoDeDados] nvarchar(100) NULL,
    [Usuario] nvarchar(100) NULL,
    [Senha] nvarchar(100) NULL,
    [TimeStamp] rowversion NOT NULL
)
GO

-- How a JMK purchase of a category is accounted: debit account (on the cost centre) and credit
-- account.
CREATE TABLE [RegraDeContabilizacaoDeComprasJMK] (
    [Id] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [Categoria] nvarchar(60) NOT NULL,
    [IdContaContabilDebito] int NOT NULL,
    [IdCentroDeCusto] int NULL,
    [IdContaContabilCredito] int NOT NULL,
    [TimeStamp] rowversion NOT NULL
)
GO

-- A read of the purchases of the origin database: when, how many read, how many failed.
CREATE TABLE [LeituraFrotas] (
    [Id] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [DataEHora] datetime NOT NULL,
    [QuantidadeDeCompras] int NOT NULL,
    [QuantidadeDeFalhas] int NOT NULL,
    [TimeStamp] rowversion NOT NULL
)
GO

-- A purchase read that could not be accounted, with its data and the reason; Resolvida once a
-- reprocessing accounted it.
CREATE TABLE [ExcecaoFrotas] (
    [Id] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [IdCompra] int NOT NULL,
    [Data] datetime NOT NULL,
    [Documento] nvarchar(60) NULL,
    [Fornecedor] nvarchar(150) NULL,
    [Categoria] nvarchar(60) NULL,
    [Valor] decimal(18,2) NOT NULL,
    [Motivo] nvarchar(500) NOT NULL,
    [Resolvida] bit NOT NULL,
    [TimeStamp] rowversion NOT NULL
)
GO

-- The imported files, by type (the engine that read them), year and month.
CREATE TABLE [ImportacaoDeDados] (
    [Id] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [Tipo] nvarchar(30) NOT NULL,
    [Ano] int NOT NULL,
    [Mes] int NOT NULL,
    [NomeDoArquivo] nvarchar(250) NOT NULL,
    [Conteudo] varbinary(max) NULL,
    [DataEHora] datetime NOT NULL,
    [IdUsuario] int NULL,
    [TimeStamp] rowversion NOT NULL
)
GO

-- The exported files, by type, year and month (of the period exported) and business unit.
CREATE TABLE [ExportacaoDeDados] (
    [Id] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [Tipo] nvarchar(30) NOT NULL,
    [Ano] int NOT NULL,
    [Mes] int NOT NULL,
    [IdUnidadeDeNegocio] int NULL,
    [NomeDoArquivo] nvarchar(250) NOT NULL,
    [Conteudo] varbinary(max) NULL,
    [DataEHora] datetime NOT NULL,
    [IdUsuario] int NULL,
    [TimeStamp] rowversion NOT NULL
)
GO
