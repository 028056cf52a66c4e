-- Tables of the packing API's jobs: shipments of pallets and the pallets in each, the outgoing
-- invoices related to a production order, the income-tax postings made from accounting
-- entries (removed with the entry they came from), the category and varieties of packed
-- products, and the sequence of reserved box ids.

CREATE TABLE [ExpedicaoPacking] (
    [Id] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [IdOrdemDeProducao] int NOT NULL,
    [DataDaExpedicao] datetime NOT NULL,
    [Observacoes] nvarchar(max) NULL,
    [TimeStamp] rowversion NOT NULL
)
GO

CREATE TABLE [ItemDeExpedicaoPacking] (
    [Id] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [IdExpedicao] int NOT NULL,
    [IdPalletDaProducao] int NOT NULL,
    [TimeStamp] rowversion NOT NULL
)
GO

CREATE TABLE [NotaFiscalDeSaidaDeOrdemDeProducaoPacking] (
    [Id] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [IdOrdemDeProducao] int NOT NULL,
    [IdNotaFiscalDeSaida] int NOT NULL,
    [TimeStamp] rowversion NOT NULL
)
GO

CREATE TABLE [LancamentoIRPF] (
    [Id] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [IdOrigem] int NOT NULL,
    [DataReferencia] datetime NOT NULL,
    [Historico] nvarchar(150) NULL,
    [IdEmpresa] int NOT NULL,
    [NumeroDocumento] nvarchar(100) NULL,
    [Valor] decimal(18,2) NOT NULL,
    [TimeStamp] rowversion NOT NULL
)
GO

-- Category of a packed product and the varieties it is packed from (two: a mixed box).
CREATE TABLE [CategoriaDeProdutoPacking] (
    [Id] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [IdItemDeEstoque] int NOT NULL,
    [Categoria] nvarchar(50) NOT NULL,
    [IdVariedade1] int NULL,
    [IdVariedade2] int NULL,
    [TimeStamp] rowversion NOT NULL
)
GO

-- The last box id reserved for the scanning clients (one row, Id 1).
CREATE TABLE [SequenciaDeCaixaPacking] (
    [Id] int NOT NULL PRIMARY KEY,
    [UltimoId] int NOT NULL,
    [TimeStamp] rowversion NOT NULL
)
GO
