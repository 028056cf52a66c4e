-- Schema of the grain, management accounting and feed areas (SQL Server). Same rules as
-- Esquema.sql: batches separated by GO lines, one table or view each, applied only where the
-- object is missing.

-- Livestock locations; each holds lots of animals.
CREATE TABLE [LocalDePecuaria] (
    [Id] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [Nome] nvarchar(100) NOT NULL,
    [TimeStamp] rowversion NOT NULL
)
GO

-- Lots of animals. The key is given by the application (IdProvider), not by the database.
CREATE TABLE [LoteDeAnimais] (
    [Id] int NOT NULL PRIMARY KEY,
    [IdLocal] int NOT NULL,
    [Numero] nvarchar(20) NOT NULL,
    [TimeStamp] rowversion NOT NULL
)
GO

-- Reception cost tables of a stock item; their bands give the cost by moisture.
CREATE TABLE [TabelaDeCustosDeRecepcao] (
    [Id] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [Nome] nvarchar(100) NOT NULL,
    [IdItemDeEstoque] int NOT NULL,
    [Ativa] bit NOT NULL,
    [TimeStamp] rowversion NOT NULL
)
GO

-- Moisture bands of a reception cost table: up to Umidade percent, the cost per tonne or the
-- percentage of product retained.
CREATE TABLE [FaixaDeCustoDeRecepcao] (
    [Id] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [IdTabela] int NOT NULL,
    [Umidade] decimal(18,4) NOT NULL,
    [CustoPorTonelada] decimal(18,4) NOT NULL,
    [PercDeRetencao] decimal(18,4) NOT NULL,
    [TimeStamp] rowversion NOT NULL
)
GO

-- Grain storage contracts: one per storage location (ContratoDeArmazenagemBO.Valida).
CREATE TABLE [ContratoDeArmazenagem] (
    [Id] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [Data] datetime NOT NULL,
    [IdAnoAgricola] int NULL,
    [Safra] nvarchar(20) NULL,
    [IdEmpresa] int NOT NULL,
    [IdCliente] int NULL,
    [IdLocalDeArmazenagem] int NOT NULL,
    [IdUnidadeDeNegocio] int NULL,
    [Ativo] bit NOT NULL,
    [TimeStamp] rowversion NOT NULL
)
GO

-- Products of a storage contract. The charging methods hold the texts of
-- Constants.FormasDeCobrancaDeCustosDeRecepcao / DeArmazenagem.
CREATE TABLE [ProdutoDeContratoDeArmazenagem] (
    [Id] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [IdContrato] int NOT NULL,
    [IdItemDeEstoque] int NOT NULL,
    [IdTabelaDeCustosDeRecepcao] int NULL,
    [QuantidadeContratada] decimal(18,4) NOT NULL,
    [FormaDeCobrancaDosCustosDeRecepcao] nvarchar(50) NULL,
    [FormaDeCobrancaDosCustosDeArmazenagem] nvarchar(50) NULL,
    [TaxaDeArmazenagem] decimal(18,4) NULL,
    [PercentagemDeQuebraTecnica] decimal(18,4) NULL,
    [TimeStamp] rowversion NOT NULL
)
GO

-- Ingredients of a feed batch (legacy class Domain.entity.IngredienteDeBatelada).
CREATE TABLE [IngredienteDeBatelada] (
    [Id] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [IdBatelada] int NOT NULL,
    [IdProduto] int NOT NULL,
    [Quantidade] decimal(18,4) NOT NULL,
    [TimeStamp] rowversion NOT NULL
)
GO

-- Ingredients of a feed formula (legacy class Domain.entity.ItemDeFormulaDeRacao).
CREATE TABLE [ItemDeFormulaDeRacao] (
    [Id] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [IdFormulaDeRacao] int NOT NULL,
    [IdProduto] int NOT NULL,
    [Quantidade] decimal(18,4) NOT NULL,
    [TimeStamp] rowversion NOT NULL
)
GO

-- Agricultural years: twelve months from the month of the MES_INICIAL_DO_ANO_AGRICOLA parameter.
CREATE TABLE [AnoAgricola] (
    [Id] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [AnoFormatado] nvarchar(9) NOT NULL,
    [DataInicial] datetime NOT NULL,
    [DataFinal] datetime NOT NULL,
    [TimeStamp] rowversion NOT NULL
)
GO

-- Management accounting entries (headers); Origem and IdOrigem name the document that
-- generated the entry, for example 'Romaneio' and the slip's Id.
CREATE TABLE [LancamentoContabil] (
    [Id] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [IdEmpresa] int NOT NULL,
    [IdAnoAgricola] int NOT NULL,
    [DataReferencia] datetime NOT NULL,
    [Historico] nvarchar(150) NOT NULL,
    [NumeroDocumento] nvarchar(100) NULL,
    [Origem] nvarchar(50) NOT NULL,
    [IdOrigem] int NOT NULL,
    [Valor] decimal(18,2) NULL,
    [QuantidadeTotal] decimal(18,4) NULL,
    [IsPrevisao] bit NOT NULL,
    [IsTransferenciaDeSaldo] bit NOT NULL,
    [IdUsuario] int NULL,
    [DataEHoraAtualizacao] datetime NULL,
    [TimeStamp] rowversion NOT NULL
)
GO

-- Lines of the management accounting entries: a debit or a credit on an account.
CREATE TABLE [PartidaContabil] (
    [Id] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [IdLancamento] int NOT NULL,
    [DataReferencia] datetime NULL,
    [IdContaContabil] int NOT NULL,
    [IdCentroDeCusto] int NULL,
    [IdUnidadeDeNegocio] int NULL,
    [IdClienteFornecedor] int NULL,
    [IdImovelRural] int NULL,
    [TipoDeVinculo] nvarchar(50) NULL,
    [IdVinculo] int NULL,
    [Historico] nvarchar(150) NULL,
    [Quantidade] decimal(18,4) NULL,
    [ValorDebito] decimal(18,2) NULL,
    [ValorCredito] decimal(18,2) NULL,
    [TimeStamp] rowversion NOT NULL
)
GO
