-- Administration (AdministracaoAPIService): approvals, documents, access permissions, permission
-- versions, e-mail templates, notices and payments of payables. Named to run after the areas whose
-- tables it alters (ContaAPagar, PermissaoPorFuncionalidade).
-- Approvals: a request (operation code, the record it is about, the requester and its data as JSON)
-- and its decision (situation 0 pending, 1 approved, 2 rejected, 3 cancelled; evaluator and date).
CREATE TABLE [Aprovacao] (
    [Id] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [CodigoDaOperacao] int NOT NULL,
    [IdOrigem] int NULL,
    [IdEmpresa] int NULL,
    [IdUsuarioSolicitante] int NOT NULL,
    [DataDaSolicitacao] datetime NOT NULL,
    [IdUsuarioAvaliador] int NULL,
    [DataDaAvaliacao] datetime NULL,
    [CodigoDaSituacao] int NOT NULL DEFAULT 0,
    [Dados] nvarchar(max) NULL,
    [TimeStamp] rowversion NOT NULL
)
GO

-- Stored documents, in a folder and/or linked to a record (Origem, IdOrigem).
CREATE TABLE [Arquivo] (
    [Id] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [IdPasta] int NULL,
    [Nome] nvarchar(250) NOT NULL,
    [Extensao] nvarchar(20) NULL,
    [Origem] nvarchar(60) NULL,
    [IdOrigem] int NULL,
    [DataEHora] datetime NOT NULL,
    [IdUsuario] int NULL,
    [Conteudo] varbinary(max) NULL,
    [TimeStamp] rowversion NOT NULL
)
GO

CREATE TABLE [PermissaoDeAcessoACentroDeCusto] (
    [Id] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [IdUsuario] int NOT NULL,
    [IdCentroDeCusto] int NOT NULL,
    [TimeStamp] rowversion NOT NULL
)
GO

-- The companies' bank accounts.
CREATE TABLE [ContaCorrente] (
    [Id] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [IdEmpresa] int NOT NULL,
    [Descricao] nvarchar(100) NOT NULL,
    [Situacao] nvarchar(20) NULL,
    [TimeStamp] rowversion NOT NULL
)
GO

CREATE TABLE [PermissaoDeAcessoAContaCorrente] (
    [Id] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [IdUsuario] int NOT NULL,
    [IdContaCorrente] int NOT NULL,
    [TimeStamp] rowversion NOT NULL
)
GO

-- Each save of the permission tree is a version (who and when); the permissions carry it.
CREATE TABLE [VersaoDePermissaoPorFuncionalidade] (
    [Id] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [DataEHora] datetime NOT NULL,
    [IdUsuario] int NOT NULL,
    [TimeStamp] rowversion NOT NULL
)
GO

ALTER TABLE [PermissaoPorFuncionalidade] ADD [IdVersao] int NULL
GO

-- E-mail templates by kind, for one company or (IdEmpresa null) for all.
CREATE TABLE [ModeloDeEmail] (
    [Id] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [Tipo] nvarchar(60) NOT NULL,
    [IdEmpresa] int NULL,
    [Assunto] nvarchar(250) NULL,
    [Corpo] nvarchar(max) NULL,
    [TimeStamp] rowversion NOT NULL
)
GO

-- Notices to one user (IdUsuario), to a profile's users (IdPerfil) or to all (both null), shown
-- until their expiry date.
CREATE TABLE [NotificacaoDoSistema] (
    [Id] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [DataEHora] datetime NOT NULL,
    [Titulo] nvarchar(100) NOT NULL,
    [Mensagem] nvarchar(max) NULL,
    [IdUsuario] int NULL,
    [IdPerfil] int NULL,
    [DataDeExpiracao] datetime NULL,
    [TimeStamp] rowversion NOT NULL
)
GO

ALTER TABLE [ContaAPagar] ADD [DataVencimento] datetime NULL
GO

ALTER TABLE [ContaAPagar] ADD [IdFornecedor] int NULL, [NumeroDocumento] nvarchar(30) NULL, [NumeroParcela] nvarchar(10) NULL, [ValorDosJurosProvisionados] decimal(18,2) NOT NULL DEFAULT 0
GO

-- The record of the origin that generated a payable (a purchase order's forecasts: Origem 'OrdemDeCompra').
ALTER TABLE [ContaAPagar] ADD [IdOrigem] int NULL
GO

-- Purchase orders committed by approved requisitions (OrdemDeCompraBO.ValidaEmpenho).
ALTER TABLE [Empresa] ADD [ControlarComprasPorEmpenho] bit NOT NULL DEFAULT 0
GO

-- Payments of payables: principal, interest, fine, other surcharges and discounts.
CREATE TABLE [PagamentoDeTitulo] (
    [Id] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [IdContaAPagar] int NOT NULL,
    [DataPagamento] datetime NOT NULL,
    [IdContaCorrente] int NULL,
    [ValorPrincipal] decimal(18,2) NOT NULL,
    [ValorDosJuros] decimal(18,2) NOT NULL,
    [ValorDaMulta] decimal(18,2) NOT NULL,
    [ValorDeOutrosAcrescimos] decimal(18,2) NOT NULL,
    [ValorDosDescontos] decimal(18,2) NOT NULL,
    [ValorPago] decimal(18,2) NOT NULL,
    [TimeStamp] rowversion NOT NULL
)
GO

-- Fiscal operation codes (CFOP) and their descriptions.
CREATE TABLE [Cfop] (
    [Id] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [Codigo] nvarchar(5) NOT NULL UNIQUE,
    [Nome] nvarchar(250) NOT NULL,
    [TimeStamp] rowversion NOT NULL
)
GO

-- The document a bill of lading carried (the supplier's note it is read with).
ALTER TABLE [ConhecimentoDeTransporte] ADD [Origem] nvarchar(60) NULL, [IdOrigem] int NULL
GO

-- Service measurements of purchase orders; a measurement above the contracted one waits for an
-- approval, whose situation it keeps (Aprovacao, see SituacaoDeAprovacaoVO).
CREATE TABLE [MedicaoDeServico] (
    [Id] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [IdOrdemDeCompra] int NULL,
    [Data] datetime NULL,
    [Quantidade] decimal(18,4) NOT NULL DEFAULT 0,
    [Valor] decimal(18,2) NOT NULL DEFAULT 0,
    [Aprovacao] int NULL,
    [TimeStamp] rowversion NOT NULL
)
GO

-- The document type and description of a shared file (one row per file).
CREATE TABLE [PropriedadesDeDocumentoCompartilhado] (
    [Id] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [IdArquivo] int NOT NULL,
    [IdTipoDeDocumento] int NULL REFERENCES [TipoDeDocumento] ([Id]),
    [Descricao] nvarchar(max) NULL,
    [TimeStamp] rowversion NOT NULL
)
GO

-- Version bulletins and the users who have seen them.
CREATE TABLE [BoletimDeVersao] (
    [Id] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [Versao] nvarchar(20) NOT NULL,
    [DataDePublicacao] datetime NOT NULL,
    [Titulo] nvarchar(250) NOT NULL,
    [Texto] nvarchar(max) NULL,
    [TimeStamp] rowversion NOT NULL
)
GO

CREATE TABLE [VisualizacaoDeBoletimDeVersao] (
    [Id] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [IdBoletimDeVersao] int NOT NULL,
    [IdUsuario] int NOT NULL,
    [DataEHora] datetime NOT NULL,
    [TimeStamp] rowversion NOT NULL
)
GO

-- The features of the client's interface permissions are given on.
CREATE TABLE [ElementoDeInterface] (
    [Id] int NOT NULL PRIMARY KEY,
    [Descricao] nvarchar(250) NOT NULL,
    [IdElementoPai] int NULL,
    [TimeStamp] rowversion NOT NULL
)
INSERT INTO [ElementoDeInterface] ([Id], [Descricao]) VALUES (17, N'PERMISSÕES POR FUNCIONALIDADE')
INSERT INTO [ElementoDeInterface] ([Id], [Descricao]) VALUES (1352, N'CERTIFICADOS DIGITAIS - CONSULTAR')
INSERT INTO [ElementoDeInterface] ([Id], [Descricao]) VALUES (1353, N'CERTIFICADOS DIGITAIS - ENVIAR')
INSERT INTO [ElementoDeInterface] ([Id], [Descricao]) VALUES (1354, N'CERTIFICADOS DIGITAIS - ALTERAR EMPRESAS VINCULADAS')
INSERT INTO [ElementoDeInterface] ([Id], [Descricao]) VALUES (1355, N'CERTIFICADOS DIGITAIS - EXCLUIR')
INSERT INTO [ElementoDeInterface] ([Id], [Descricao]) VALUES (1206, N'PREVISÕES DE CONTAS A PAGAR - INCLUIR')
INSERT INTO [ElementoDeInterface] ([Id], [Descricao]) VALUES (1305, N'CONTAS A PAGAR - PERMITIR VENCIMENTO INFERIOR AO LIMITE')
INSERT INTO [ElementoDeInterface] ([Id], [Descricao]) VALUES (1357, N'PREVISÕES DE CONTAS A PAGAR - ALTERAR')
INSERT INTO [ElementoDeInterface] ([Id], [Descricao]) VALUES (1358, N'PREVISÕES DE CONTAS A PAGAR - EXCLUIR')
GO

-- The permissions each version of the tree saved, so the last save can be reverted.
CREATE TABLE [PermissaoPorFuncionalidadeDeVersao] (
    [Id] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [IdVersao] int NOT NULL,
    [IdPerfil] int NOT NULL,
    [IdElementoDeInterface] int NOT NULL,
    [TimeStamp] rowversion NOT NULL
)
GO

-- Farms and the users who may access them.
CREATE TABLE [Granja] (
    [Id] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [Nome] nvarchar(100) NOT NULL,
    [TimeStamp] rowversion NOT NULL
)
GO

CREATE TABLE [PermissaoDeAcessoAGranja] (
    [Id] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [IdUsuario] int NOT NULL,
    [IdGranja] int NOT NULL,
    [TimeStamp] rowversion NOT NULL
)
GO
