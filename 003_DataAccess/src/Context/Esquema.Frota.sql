-- The fleet's maintenance plan and agenda (Domain.Frota). Same rules as Esquema.sql: one
-- CREATE TABLE per batch.

-- The plan: a maintenance of a fixed-asset item every IntervaloEmDias days from DataInicial.
CREATE TABLE [RegraDeManutencao] (
    [Id] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [IdItemDeImobilizado] int NOT NULL,
    [Descricao] nvarchar(100) NOT NULL,
    [IntervaloEmDias] int NOT NULL,
    [DataInicial] datetime NOT NULL,
    [Ativa] bit NOT NULL,
    [TimeStamp] rowversion NOT NULL
)
GO

-- The agenda: the maintenances due by the plan; DataRealizada null while pending.
CREATE TABLE [ManutencaoAgendada] (
    [Id] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [IdRegraDeManutencao] int NOT NULL,
    [IdItemDeImobilizado] int NOT NULL,
    [Descricao] nvarchar(100) NOT NULL,
    [DataPrevista] datetime NOT NULL,
    [DataRealizada] datetime NULL,
    [TimeStamp] rowversion NOT NULL
)
GO

-- The fuel fill-ups (Domain.Frota.AbastecimentoDeCombustivelBO): fuel taken from a storage place
-- into a fixed-asset item. Its stock exit is the MovimentoDeEstoque of origin
-- "AbastecimentoDeCombustivel".
ALTER TABLE [AbastecimentoDeCombustivel] ADD [DataReferencia] datetime NOT NULL DEFAULT '2000-01-01', [IdLocalDeArmazenagem] int NOT NULL DEFAULT 0, [IdItemDeEstoque] int NOT NULL DEFAULT 0, [IdItemDeImobilizado] int NOT NULL DEFAULT 0, [Quantidade] decimal(18,4) NOT NULL DEFAULT 0, [IdContaDebito] int NOT NULL DEFAULT 0, [IdCentroDeCusto] int NULL
GO

-- Advances to suppliers, made by a document of another area (Origem, IdOrigem).
ALTER TABLE [Adiantamento] ADD [IdEmpresa] int NOT NULL DEFAULT 0, [IdContaDeAdiantamento] int NOT NULL DEFAULT 0, [IdContaContabil] int NOT NULL DEFAULT 0, [IdClienteFornecedor] int NULL, [Data] datetime NOT NULL DEFAULT '2000-01-01', [Valor] decimal(18,2) NOT NULL DEFAULT 0, [Historico] nvarchar(150) NULL, [Origem] nvarchar(50) NULL, [IdOrigem] int NULL
GO

-- The advance account of a holder in a company.
CREATE TABLE [ContaDeAdiantamento] (
    [Id] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [Nome] nvarchar(100) NULL,
    [Ativa] bit NOT NULL,
    [IdEmpresa] int NOT NULL,
    [IdTitular] int NULL,
    [IdContaContabil] int NOT NULL,
    [TimeStamp] rowversion NOT NULL
)
GO

-- The runs of the Nuntec sync: what was received and, for a failed run, the error.
CREATE TABLE [EventoNuntec] (
    [Id] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [DataEHora] datetime NOT NULL,
    [Origem] nvarchar(50) NULL,
    [Dados] nvarchar(max) NULL,
    [Excecoes] nvarchar(max) NULL,
    [TimeStamp] rowversion NOT NULL
)
GO
