-- Stock, purchases and finance (Estoques, Compras, Financeiro). Same rules as Esquema.sql: one
-- CREATE TABLE or CREATE VIEW per batch, applied only where the object is missing.

-- Stock items; IdTipo is one of TipoDeEstoqueVO, IdUnidade the unit the stock is kept in.
CREATE TABLE [ItemDeEstoque] (
    [Id] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [Nome] nvarchar(150) NOT NULL,
    [Ativo] bit NOT NULL,
    [IdTipo] int NOT NULL,
    [IdUnidade] int NOT NULL,
    [IdUnidadeTributavel] int NULL,
    [IdGrupoDeEstoque] int NOT NULL,
    [IdCultura] int NULL,
    [Referencia] nvarchar(60) NULL,
    [ReferenciaAlternativa] nvarchar(60) NULL,
    [Aplicacao] nvarchar(250) NULL,
    [TimeStamp] rowversion NOT NULL
)
GO

-- Storage locations; each belongs to a company.
CREATE TABLE [LocalDeArmazenagem] (
    [Id] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [Nome] nvarchar(100) NOT NULL,
    [Ativo] bit NOT NULL,
    [IdEmpresa] int NOT NULL,
    [IdUnidadeDeNegocio] int NULL,
    [ArmazenaCombustivel] bit NOT NULL,
    [ArmazenaInsumos] bit NOT NULL,
    [TimeStamp] rowversion NOT NULL
)
GO

-- Lots of stock items; a lot belongs to one item.
CREATE TABLE [LoteDeEstoque] (
    [Id] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [IdItemDeEstoque] int NOT NULL,
    [Numero] nvarchar(50) NOT NULL,
    [DataDeValidade] datetime NULL,
    [TimeStamp] rowversion NOT NULL
)
GO

-- Units of measure; IdUnidadeBasica and Multiplo give the conversion to the base unit.
CREATE TABLE [UnidadeDeMedida] (
    [Id] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [Abreviatura] nvarchar(10) NOT NULL,
    [Nome] nvarchar(60) NULL,
    [IdUnidadeBasica] int NULL,
    [Multiplo] decimal(18,4) NOT NULL,
    [IsAtiva] bit NOT NULL,
    [TimeStamp] rowversion NOT NULL
)
GO

-- Groups of stock items and the ledger account their stock is booked to.
CREATE TABLE [GrupoDeEstoque] (
    [Id] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [Nome] nvarchar(100) NOT NULL,
    [IdContaContabil] int NOT NULL,
    [TimeStamp] rowversion NOT NULL
)
GO

-- Storage locations each user may work with.
CREATE TABLE [PermissaoDeLocalDeArmazenagem] (
    [Id] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [IdLocalDeArmazenagem] int NOT NULL,
    [IdUsuario] int NOT NULL,
    [TimeStamp] rowversion NOT NULL
)
GO

-- Stock movements; Origem and IdOrigem name the document that made each one.
CREATE TABLE [MovimentoDeEstoque] (
    [Id] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [IdItem] int NOT NULL,
    [IdLocal] int NOT NULL,
    [IdLote] int NULL,
    [IdUsuario] int NOT NULL,
    [DataReferencia] datetime NOT NULL,
    [DataEHora] datetime NOT NULL,
    [Natureza] nvarchar(10) NOT NULL,
    [Historico] nvarchar(250) NULL,
    [NumeroDocumento] nvarchar(60) NULL,
    [Quantidade] decimal(18,4) NOT NULL,
    [Valor] decimal(18,4) NOT NULL,
    [CustoMedio] decimal(18,4) NOT NULL,
    [Origem] nvarchar(60) NULL,
    [IdOrigem] int NOT NULL,
    [IdUnidadeDeMedida] int NOT NULL,
    [Multiplo] decimal(18,4) NOT NULL,
    [NumeroDeVolumes] decimal(18,4) NOT NULL,
    [IdUnidadeDeVolume] int NOT NULL,
    [IdPesagem] int NULL,
    [TimeStamp] rowversion NOT NULL
)
GO
