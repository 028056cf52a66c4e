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
