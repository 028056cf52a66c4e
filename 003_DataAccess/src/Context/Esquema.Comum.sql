-- Tables several areas share.

-- Billing queue: what a document of another area (Origem, IdOrigem) charges a customer, the
-- accounts it is posted to, its situation and the invoice or receipt item that billed it.
CREATE TABLE [Faturavel] (
    [Id] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [Data] datetime NOT NULL,
    [IdEmpresa] int NOT NULL,
    [IdCliente] int NOT NULL,
    [IdUnidadeDeNegocio] int NULL,
    [IdAnoAgricola] int NULL,
    [Safra] nvarchar(20) NULL,
    [Origem] nvarchar(50) NOT NULL,
    [IdOrigem] int NOT NULL,
    [Descricao] nvarchar(250) NULL,
    [Valor] decimal(18,2) NOT NULL,
    [IdContaDebito] int NOT NULL,
    [IdContaCredito] int NOT NULL,
    [Situacao] nvarchar(50) NOT NULL,
    [IdItemDeNotaFiscal] int NULL,
    [IdItemDeRecibo] int NULL,
    [TimeStamp] rowversion NOT NULL
)
GO
-- AbastecimentoDeCombustivel (fuel fillings): the agricultural year reclassification updates IdAnoAgricola.
CREATE TABLE [AbastecimentoDeCombustivel] (
    [Id] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [IdAnoAgricola] int NULL,
    [TimeStamp] rowversion NOT NULL
)
GO

-- Adiantamento (advances to suppliers): the agricultural year reclassification updates IdAnoAgricola.
CREATE TABLE [Adiantamento] (
    [Id] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [IdAnoAgricola] int NULL,
    [TimeStamp] rowversion NOT NULL
)
GO

-- ConhecimentoDeTransporte (bills of lading of purchases): the agricultural year reclassification updates IdAnoAgricola.
CREATE TABLE [ConhecimentoDeTransporte] (
    [Id] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [IdAnoAgricola] int NULL,
    [TimeStamp] rowversion NOT NULL
)
GO

-- FolhaDePagamento (payrolls): the agricultural year reclassification updates IdAnoAgricola.
CREATE TABLE [FolhaDePagamento] (
    [Id] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [IdAnoAgricola] int NULL,
    [TimeStamp] rowversion NOT NULL
)
GO

-- MovimentacaoFinanceira (cash and bank movements): the agricultural year reclassification updates IdAnoAgricola.
CREATE TABLE [MovimentacaoFinanceira] (
    [Id] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [IdAnoAgricola] int NULL,
    [TimeStamp] rowversion NOT NULL
)
GO

-- OrdemDeServico (service orders; Situacao is "Em Aberto" while the order is open): the agricultural year reclassification updates IdAnoAgricola.
CREATE TABLE [OrdemDeServico] (
    [Id] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [IdAnoAgricola] int NULL,
    [Situacao] nvarchar(50) NULL,
    [TimeStamp] rowversion NOT NULL
)
GO

-- RequisicaoDeMaterial (material requisitions): the agricultural year reclassification updates IdAnoAgricola.
CREATE TABLE [RequisicaoDeMaterial] (
    [Id] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [IdAnoAgricola] int NULL,
    [TimeStamp] rowversion NOT NULL
)
GO

-- TributoSobreFolha (taxes on payroll): the agricultural year reclassification updates IdAnoAgricola.
CREATE TABLE [TributoSobreFolha] (
    [Id] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [IdAnoAgricola] int NULL,
    [TimeStamp] rowversion NOT NULL
)
GO

-- Authorizations for a user to post accounting entries dated from DataInicial to DataFinal
-- after the deadline.
CREATE TABLE [AutorizacaoDeLancamentoForaDoPrazo] (
    [Id] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [IdUsuario] int NOT NULL,
    [DataInicial] datetime NOT NULL,
    [DataFinal] datetime NOT NULL,
    [TimeStamp] rowversion NOT NULL
)
GO

-- ImovelRural (rural properties of the companies).
CREATE TABLE [ImovelRural] (
    [Id] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [Nome] nvarchar(150) NOT NULL,
    [IdEmpresa] int NOT NULL,
    [Ativo] bit NOT NULL,
    [TimeStamp] rowversion NOT NULL
)
GO
