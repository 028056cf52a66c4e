-- Schema of a company database (SQL Server).
-- AppDataContext.CheckSchemas() splits this script at the GO lines. Each batch creates one
-- table or view, plus the rows a fresh database needs in it, and runs only on a database where
-- that object does not exist yet. New tables and views are added as new batches at the end.

-- Profiles of users; permissions are granted to a profile.
CREATE TABLE [Perfil] (
    [Id] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [Nome] nvarchar(100) NOT NULL,
    [TimeStamp] rowversion NOT NULL
)
INSERT INTO [Perfil] ([Nome]) VALUES (N'ADMINISTRADOR')
GO

-- Users. A fresh database has the administrator, ADMINISTRADOR with password ADMIN, to be
-- changed at the first login.
CREATE TABLE [Usuario] (
    [Id] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [Nome] nvarchar(100) NOT NULL,
    [Senha] nvarchar(100) NOT NULL,
    [IdPerfil] int NOT NULL REFERENCES [Perfil] ([Id]),
    [Ativo] bit NOT NULL,
    [ValorAlcadaCompras] decimal(18,2) NULL,
    [TimeStamp] rowversion NOT NULL
)
INSERT INTO [Usuario] ([Nome], [Senha], [IdPerfil], [Ativo])
    SELECT N'ADMINISTRADOR', N'ADMIN', [Id], 1 FROM [Perfil] WHERE [Nome] = N'ADMINISTRADOR'
GO

-- Audit log written by TransacaoRealizadaService.
CREATE TABLE [TransacaoRealizada] (
    [Id] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [DataEHora] datetime NOT NULL,
    [IdUsuario] int NULL,
    [NomeDoUsuario] nvarchar(100) NULL,
    [Tela] nvarchar(100) NOT NULL,
    [Acao] nvarchar(50) NOT NULL,
    [IdOrigem] int NOT NULL,
    [Parametros] nvarchar(250) NULL,
    [NomeDoComputadorCliente] nvarchar(100) NULL,
    [EnderecoIpDoComputadorCliente] nvarchar(50) NULL,
    [TimeStamp] rowversion NOT NULL
)
GO

CREATE TABLE [Variedade] (
    [Id] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [Nome] nvarchar(100) NOT NULL,
    [IdCultura] int NOT NULL,
    [Ativo] bit NOT NULL,
    [Ciclo] int NOT NULL,
    [Cor] nvarchar(20) NULL,
    [TimeStamp] rowversion NOT NULL
)
GO

CREATE TABLE [UnidadeDaFederacao] (
    [Id] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [Sigla] nvarchar(2) NOT NULL,
    [Nome] nvarchar(100) NOT NULL,
    [IdCsrtNFeHomologacao] int NULL,
    [IdCsrtNFeProducao] int NULL,
    [CsrtNFeHomologacao] nvarchar(100) NULL,
    [CsrtNFeProducao] nvarchar(100) NULL,
    [TimeStamp] rowversion NOT NULL
)
GO

CREATE TABLE [Pais] (
    [Id] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [Nome] nvarchar(100) NOT NULL,
    [CodigoISO] nvarchar(3) NOT NULL,
    [CodigoRFB] nvarchar(4) NULL,
    [TimeStamp] rowversion NOT NULL
)
GO
