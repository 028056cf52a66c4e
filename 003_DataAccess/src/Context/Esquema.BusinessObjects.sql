-- Currencies and their rates, kept up to date by the rate updaters of BusinessObjects
-- (AtualizadorDoEuro, AtualizadorDaLibra), and the documents valued in a foreign currency.

-- Currencies. Id 1 is the real, the currency of the books; any other is foreign.
CREATE TABLE [Moeda] (
    [Id] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [Nome] nvarchar(50) NOT NULL,
    [Simbolo] nvarchar(10) NOT NULL,
    [TimeStamp] rowversion NOT NULL
)
INSERT INTO [Moeda] ([Nome], [Simbolo]) VALUES (N'REAL', N'R$')
GO

-- The rate of a currency in reais, one per currency and date.
CREATE TABLE [ValorDeMoeda] (
    [Id] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [IdMoeda] int NOT NULL REFERENCES [Moeda] ([Id]),
    [Data] datetime NOT NULL,
    [ValorCompra] decimal(18,6) NOT NULL,
    [ValorVenda] decimal(18,6) NOT NULL,
    [TimeStamp] rowversion NOT NULL
)
GO

-- The foreign-currency value of a document (TipoDeDocumento: "Ordem de Compra", "Conta a Pagar",
-- "Conta a Receber"...), the rate applied and its value in reais.
CREATE TABLE [DocumentoEmMoedaEstrangeira] (
    [Id] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [TipoDeDocumento] nvarchar(50) NOT NULL,
    [IdDocumento] int NOT NULL,
    [IdMoeda] int NOT NULL REFERENCES [Moeda] ([Id]),
    [ValorEmMoedaEstrangeira] decimal(18,2) NOT NULL,
    [TaxaDeCambio] decimal(18,6) NOT NULL,
    [ValorEmMoedaCorrente] decimal(18,2) NOT NULL,
    [CambioFechado] bit NOT NULL,
    [TimeStamp] rowversion NOT NULL
)
GO

-- Types of the documents filed in the system ("NOTA FISCAL XML"...).
CREATE TABLE [TipoDeDocumento] (
    [Id] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [Tipo] nvarchar(100) NOT NULL,
    [TimeStamp] rowversion NOT NULL
)
GO

-- What each profile may use, one row per profile and interface element (feature). A fresh
-- database lets the administrator profile manage the digital certificates (1352 consult, 1353
-- send, 1354 change the linked companies, 1355 delete).
CREATE TABLE [PermissaoPorFuncionalidade] (
    [Id] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [IdPerfil] int NOT NULL REFERENCES [Perfil] ([Id]),
    [IdElementoDeInterface] int NOT NULL,
    [TimeStamp] rowversion NOT NULL
)
INSERT INTO [PermissaoPorFuncionalidade] ([IdPerfil], [IdElementoDeInterface])
    SELECT [Id], 1352 FROM [Perfil] WHERE [Nome] = N'ADMINISTRADOR'
INSERT INTO [PermissaoPorFuncionalidade] ([IdPerfil], [IdElementoDeInterface])
    SELECT [Id], 1353 FROM [Perfil] WHERE [Nome] = N'ADMINISTRADOR'
INSERT INTO [PermissaoPorFuncionalidade] ([IdPerfil], [IdElementoDeInterface])
    SELECT [Id], 1354 FROM [Perfil] WHERE [Nome] = N'ADMINISTRADOR'
INSERT INTO [PermissaoPorFuncionalidade] ([IdPerfil], [IdElementoDeInterface])
    SELECT [Id], 1355 FROM [Perfil] WHERE [Nome] = N'ADMINISTRADOR'
GO
