-- Integration, certificates, events and system parameters (see Esquema.sql for how the batches run).

-- System parameters: named settings kept as text. The rows below are the parameters that jobs
-- read with ConsultaParametro and then save, so they must exist in a fresh database; a value of
-- 0 in an ID_ parameter means "not set up yet".
CREATE TABLE [ParametroDeSistema] (
    [Id] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [Nome] nvarchar(100) NOT NULL UNIQUE,
    [Descricao] nvarchar(250) NULL,
    [Valor] nvarchar(max) NULL,
    [Protegido] bit NOT NULL,
    [TimeStamp] rowversion NOT NULL
)
INSERT INTO [ParametroDeSistema] ([Nome], [Descricao], [Valor], [Protegido]) VALUES (N'DATA_FECHAMENTO_CONTABIL', N'Data de fechamento contábil (dd/MM/yyyy)', NULL, 1)
INSERT INTO [ParametroDeSistema] ([Nome], [Descricao], [Valor], [Protegido]) VALUES (N'ID_PASTA_ANEXOS', N'Pasta dos XMLs de notas fiscais de entrada', N'0', 1)
INSERT INTO [ParametroDeSistema] ([Nome], [Descricao], [Valor], [Protegido]) VALUES (N'ID_TIPO_DE_DOCUMENTO_NOTA_XML', N'Tipo de documento dos XMLs de notas fiscais de entrada', N'0', 1)
INSERT INTO [ParametroDeSistema] ([Nome], [Descricao], [Valor], [Protegido]) VALUES (N'INTEGRACAO_CTASMART', N'Parâmetros de integração BRANELORSmart (JSON)', NULL, 1)
INSERT INTO [ParametroDeSistema] ([Nome], [Descricao], [Valor], [Protegido]) VALUES (N'INTEGRACAO_NUNTEC', N'Parâmetros de integração Nuntec (JSON)', NULL, 1)
INSERT INTO [ParametroDeSistema] ([Nome], [Descricao], [Valor], [Protegido]) VALUES (N'FAIXAS_DE_PESO_DE_INGREDIENTES_PARA_RACOES', N'Faixas de peso de ingredientes para rações (JSON)', NULL, 1)
GO

-- Log of the BRANELORSmart integration: one row per synchronisation or manual action.
CREATE TABLE [EventoBRANELORSmart] (
    [Id] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [DataEHora] datetime NOT NULL,
    [NumeroDeItens] int NOT NULL,
    [NumeroDeSucessos] int NOT NULL,
    [NumeroDeExcecoes] int NOT NULL,
    [Origem] nvarchar(100) NULL,
    [Dados] nvarchar(max) NULL,
    [Excecoes] nvarchar(max) NULL,
    [TimeStamp] rowversion NOT NULL
)
GO

-- Digital certificates, held only in encrypted form; a removed one keeps its row.
CREATE TABLE [CertificadoDigital] (
    [Id] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [CnpjCpfTitular] nvarchar(14) NULL,
    [NomeDoTitular] nvarchar(250) NULL,
    [Emissor] nvarchar(250) NULL,
    [NumeroDeSerie] nvarchar(100) NULL,
    [Thumbprint] nvarchar(100) NULL,
    [ValidoDe] datetime NOT NULL,
    [ValidoAte] datetime NOT NULL,
    [PfxCifrado] varbinary(max) NULL,
    [SenhaCifrada] varbinary(max) NULL,
    [ChaveCifrada] varbinary(max) NULL,
    [ThumbprintKek] nvarchar(100) NULL,
    [VersaoDoTermoDeCiencia] nvarchar(50) NULL,
    [DataDeInclusao] datetime NOT NULL,
    [IdUsuarioInclusao] int NOT NULL,
    [DataDeExclusao] datetime NULL,
    [IdUsuarioExclusao] int NULL,
    [TimeStamp] rowversion NOT NULL
)
GO

CREATE TABLE [CertificadoDigitalEmpresa] (
    [Id] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [IdCertificadoDigital] int NOT NULL,
    [IdEmpresa] int NOT NULL,
    [TimeStamp] rowversion NOT NULL
)
GO

CREATE TABLE [LogDeCertificadoDigital] (
    [Id] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [IdCertificadoDigital] int NOT NULL,
    [DataEHora] datetime NOT NULL,
    [IdUsuario] int NULL,
    [NomeDoUsuario] nvarchar(100) NULL,
    [Operacao] nvarchar(100) NULL,
    [IdEmpresa] int NULL,
    [Descricao] nvarchar(max) NULL,
    [NomeDoComputador] nvarchar(100) NULL,
    [EnderecoIp] nvarchar(50) NULL,
    [TimeStamp] rowversion NOT NULL
)
GO

-- Outgoing e-mail accounts.
CREATE TABLE [ContaDeEmail] (
    [Id] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [Descricao] nvarchar(100) NULL,
    [ServidorSMTP] nvarchar(250) NULL,
    [Porta] int NOT NULL,
    [Dominio] nvarchar(250) NULL,
    [Usuario] nvarchar(250) NULL,
    [Senha] nvarchar(250) NULL,
    [IsSslHabilitado] smallint NOT NULL,
    [Token] nvarchar(max) NULL,
    [EmailParaResposta] nvarchar(250) NULL,
    [TimeStamp] rowversion NOT NULL
)
GO

-- Suppliers invited to a quotation map; the key is given by the program.
CREATE TABLE [FornecedorDeMapaDeCotacao] (
    [Id] int NOT NULL PRIMARY KEY,
    [IdMapa] int NOT NULL,
    [IdFornecedor] int NOT NULL,
    [Sequencia] smallint NOT NULL,
    [NomeDoContato] nvarchar(100) NULL,
    [TimeStamp] rowversion NOT NULL
)
GO

CREATE TABLE [Cultura] (
    [Id] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [Nome] nvarchar(100) NOT NULL,
    [Ativo] bit NOT NULL,
    [TimeStamp] rowversion NOT NULL
)
GO

-- Customers and suppliers.
CREATE TABLE [ClienteFornecedor] (
    [Id] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [Nome] nvarchar(150) NOT NULL,
    [NomeFantasia] nvarchar(150) NULL,
    [Cnpj] nvarchar(14) NULL,
    [Cpf] nvarchar(11) NULL,
    [IsFornecedor] bit NOT NULL,
    [Ativo] bit NOT NULL,
    [TimeStamp] rowversion NOT NULL
)
GO

-- Companies of the group; Nome is the trade name.
CREATE TABLE [Empresa] (
    [Id] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [Nome] nvarchar(100) NOT NULL,
    [RazaoSocial] nvarchar(150) NULL,
    [CnpjCpf] nvarchar(18) NULL,
    [Ativa] bit NOT NULL,
    [TimeStamp] rowversion NOT NULL
)
GO

CREATE TABLE [Municipio] (
    [Id] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [Nome] nvarchar(100) NOT NULL,
    [IdEstado] int NOT NULL,
    [TimeStamp] rowversion NOT NULL
)
GO

CREATE TABLE [EnderecoDeEmpresa] (
    [Id] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [IdEmpresa] int NOT NULL,
    [Logradouro] nvarchar(150) NULL,
    [Numero] nvarchar(20) NULL,
    [Complemento] nvarchar(100) NULL,
    [Bairro] nvarchar(100) NULL,
    [IdMunicipio] int NOT NULL,
    [Cep] nvarchar(8) NULL,
    [TimeStamp] rowversion NOT NULL
)
GO

CREATE TABLE [InscricaoEstadual] (
    [Id] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [IdEmpresa] int NOT NULL,
    [Nome] nvarchar(100) NULL,
    [Numero] nvarchar(20) NULL,
    [Ativa] bit NOT NULL,
    [IsEmissaoDeNFeHabilitada] bit NOT NULL,
    [TimeStamp] rowversion NOT NULL
)
GO

-- Business units; one without a parent unit is an investment center.
CREATE TABLE [UnidadeDeNegocio] (
    [Id] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [Nome] nvarchar(100) NOT NULL,
    [IdUnidadeMae] int NULL,
    [Ativa] bit NOT NULL,
    [TimeStamp] rowversion NOT NULL
)
GO

-- Companies a user may act for, when access is controlled per company
-- (parameter CONTROLAR_ACESSO_POR_EMPRESA).
CREATE TABLE [PermissaoDeAcessoAEmpresa] (
    [Id] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [IdUsuario] int NOT NULL,
    [IdEmpresa] int NOT NULL,
    [TimeStamp] rowversion NOT NULL
)
GO

-- Service sheets: what was done for a client in a period (quantity and value); a sheet counts in
-- the summaries once it is closed.
CREATE TABLE [FolhaDeServicos] (
    [Id] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [IdEmpresa] int NOT NULL,
    [IdCliente] int NOT NULL,
    [DataDeReferencia] datetime NOT NULL,
    [Quantidade] decimal(18,4) NOT NULL,
    [ValorTotal] decimal(18,2) NOT NULL,
    [Situacao] nvarchar(20) NOT NULL,
    [TimeStamp] rowversion NOT NULL
)
GO

-- Closed service sheets by year, company and client, one quantity and one value column per month.
CREATE VIEW [view_sumarioFolhasDeServicos] AS
SELECT DATEPART(YEAR, [f].[DataDeReferencia]) AS [Ano], [f].[IdEmpresa], [c].[Nome] AS [Cliente],
    SUM(CASE WHEN DATEPART(MONTH, [f].[DataDeReferencia]) = 1 THEN [f].[Quantidade] END) AS [Quantidade01],
    SUM(CASE WHEN DATEPART(MONTH, [f].[DataDeReferencia]) = 2 THEN [f].[Quantidade] END) AS [Quantidade02],
    SUM(CASE WHEN DATEPART(MONTH, [f].[DataDeReferencia]) = 3 THEN [f].[Quantidade] END) AS [Quantidade03],
    SUM(CASE WHEN DATEPART(MONTH, [f].[DataDeReferencia]) = 4 THEN [f].[Quantidade] END) AS [Quantidade04],
    SUM(CASE WHEN DATEPART(MONTH, [f].[DataDeReferencia]) = 5 THEN [f].[Quantidade] END) AS [Quantidade05],
    SUM(CASE WHEN DATEPART(MONTH, [f].[DataDeReferencia]) = 6 THEN [f].[Quantidade] END) AS [Quantidade06],
    SUM(CASE WHEN DATEPART(MONTH, [f].[DataDeReferencia]) = 7 THEN [f].[Quantidade] END) AS [Quantidade07],
    SUM(CASE WHEN DATEPART(MONTH, [f].[DataDeReferencia]) = 8 THEN [f].[Quantidade] END) AS [Quantidade08],
    SUM(CASE WHEN DATEPART(MONTH, [f].[DataDeReferencia]) = 9 THEN [f].[Quantidade] END) AS [Quantidade09],
    SUM(CASE WHEN DATEPART(MONTH, [f].[DataDeReferencia]) = 10 THEN [f].[Quantidade] END) AS [Quantidade10],
    SUM(CASE WHEN DATEPART(MONTH, [f].[DataDeReferencia]) = 11 THEN [f].[Quantidade] END) AS [Quantidade11],
    SUM(CASE WHEN DATEPART(MONTH, [f].[DataDeReferencia]) = 12 THEN [f].[Quantidade] END) AS [Quantidade12],
    SUM(CASE WHEN DATEPART(MONTH, [f].[DataDeReferencia]) = 1 THEN [f].[ValorTotal] END) AS [Valor01],
    SUM(CASE WHEN DATEPART(MONTH, [f].[DataDeReferencia]) = 2 THEN [f].[ValorTotal] END) AS [Valor02],
    SUM(CASE WHEN DATEPART(MONTH, [f].[DataDeReferencia]) = 3 THEN [f].[ValorTotal] END) AS [Valor03],
    SUM(CASE WHEN DATEPART(MONTH, [f].[DataDeReferencia]) = 4 THEN [f].[ValorTotal] END) AS [Valor04],
    SUM(CASE WHEN DATEPART(MONTH, [f].[DataDeReferencia]) = 5 THEN [f].[ValorTotal] END) AS [Valor05],
    SUM(CASE WHEN DATEPART(MONTH, [f].[DataDeReferencia]) = 6 THEN [f].[ValorTotal] END) AS [Valor06],
    SUM(CASE WHEN DATEPART(MONTH, [f].[DataDeReferencia]) = 7 THEN [f].[ValorTotal] END) AS [Valor07],
    SUM(CASE WHEN DATEPART(MONTH, [f].[DataDeReferencia]) = 8 THEN [f].[ValorTotal] END) AS [Valor08],
    SUM(CASE WHEN DATEPART(MONTH, [f].[DataDeReferencia]) = 9 THEN [f].[ValorTotal] END) AS [Valor09],
    SUM(CASE WHEN DATEPART(MONTH, [f].[DataDeReferencia]) = 10 THEN [f].[ValorTotal] END) AS [Valor10],
    SUM(CASE WHEN DATEPART(MONTH, [f].[DataDeReferencia]) = 11 THEN [f].[ValorTotal] END) AS [Valor11],
    SUM(CASE WHEN DATEPART(MONTH, [f].[DataDeReferencia]) = 12 THEN [f].[ValorTotal] END) AS [Valor12]
FROM [FolhaDeServicos] AS [f]
INNER JOIN [ClienteFornecedor] AS [c] ON [c].[Id] = [f].[IdCliente]
WHERE [f].[Situacao] = N'Fechada'
GROUP BY DATEPART(YEAR, [f].[DataDeReferencia]), [f].[IdEmpresa], [c].[Nome]
GO

-- Contracts to provide services to clients, their items and each item's instalments.
CREATE TABLE [ContratoDeServicos] (
    [Id] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [Numero] nvarchar(20) NOT NULL,
    [IdEmpresa] int NOT NULL,
    [IdCliente] int NOT NULL,
    [DataInicio] datetime NOT NULL,
    [DataTermino] datetime NULL,
    [Observacoes] nvarchar(max) NULL,
    [TimeStamp] rowversion NOT NULL
)
GO

CREATE TABLE [ItemDeContratoDeServicos] (
    [Id] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [IdContrato] int NOT NULL,
    [Descricao] nvarchar(250) NOT NULL,
    [FormaDeRemuneracao] nvarchar(50) NULL,
    [Ativo] smallint NOT NULL,
    [TimeStamp] rowversion NOT NULL
)
GO

CREATE TABLE [ParcelaDeItemDeContratoDeServicos] (
    [Id] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [IdItem] int NOT NULL,
    [Numero] int NOT NULL,
    [DataDeVencimento] datetime NOT NULL,
    [Valor] decimal(18,2) NOT NULL,
    [TimeStamp] rowversion NOT NULL
)
GO

-- Contract items with the total of their instalments and the value of an average (monthly)
-- instalment; an item without instalments has both at zero.
CREATE VIEW [view_itemDeContratoDeServicos] AS
SELECT [i].[Id] AS [IdItem], [i].[IdContrato], [i].[FormaDeRemuneracao], [i].[Ativo],
    ISNULL(SUM([p].[Valor]), 0) AS [ValorTotal],
    CASE WHEN COUNT([p].[Id]) = 0 THEN 0 ELSE SUM([p].[Valor]) / COUNT([p].[Id]) END AS [ValorMensal]
FROM [ItemDeContratoDeServicos] AS [i]
LEFT OUTER JOIN [ParcelaDeItemDeContratoDeServicos] AS [p] ON [p].[IdItem] = [i].[Id]
GROUP BY [i].[Id], [i].[IdContrato], [i].[FormaDeRemuneracao], [i].[Ativo]
GO

-- Banks, by clearing code.
CREATE TABLE [Banco] (
    [Id] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [Codigo] nvarchar(10) NOT NULL,
    [Nome] nvarchar(100) NOT NULL,
    [TimeStamp] rowversion NOT NULL
)
GO

-- Bank accounts of customers and suppliers.
CREATE TABLE [ContaCorrenteDeClienteFornecedor] (
    [Id] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [IdClienteFornecedor] int NOT NULL,
    [IdBanco] int NOT NULL,
    [CodigoAgencia] nvarchar(20) NULL,
    [Numero] nvarchar(30) NULL,
    [TimeStamp] rowversion NOT NULL
)
GO
