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
    [CodigoNcm] nvarchar(10) NULL,
    [CodigoExcecaoIpi] nvarchar(3) NULL,
    [GTIN] nvarchar(14) NULL,
    [Cest] nvarchar(7) NULL,
    [OrigemMercadoria] nvarchar(1) NULL,
    [CodigoAnp] nvarchar(9) NULL,
    [NomeAnp] nvarchar(95) NULL,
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
    [TipoLocal] nvarchar(20) NULL,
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
    [IdCustoDespesa] int NULL,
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
-- Aging bands of receivables (e.g. 0 to 30 days); an open end is NULL.
CREATE TABLE [ClasseDeContaAReceber] (
    [Id] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [Nome] nvarchar(100) NOT NULL,
    [DiasInicial] int NULL,
    [DiasFinal] int NULL,
    [TimeStamp] rowversion NOT NULL
)
GO

-- Groups of the cash flow statement (DFC).
CREATE TABLE [GrupoDaDemonstracaoDeFluxoDeCaixa] (
    [Id] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [Nome] nvarchar(100) NOT NULL,
    [TimeStamp] rowversion NOT NULL
)
GO

-- Lines of the cash flow statement, each in a group.
CREATE TABLE [ContaDaDemonstracaoDeFluxoDeCaixa] (
    [Id] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [IdGrupo] int NOT NULL,
    [Nome] nvarchar(100) NOT NULL,
    [TimeStamp] rowversion NOT NULL
)
GO

-- Events of electronic fiscal documents addressed to the company (SEFAZ distribution: NSU,
-- access key, protocol, the manifestation code sent back).
CREATE TABLE [EventoDFe] (
    [Id] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [Nsu] nvarchar(15) NOT NULL,
    [ChaveDeAcesso] nvarchar(44) NOT NULL,
    [DataDeEmissao] datetime NOT NULL,
    [TipoDeOperacao] smallint NOT NULL,
    [DataDoRecebimento] datetime NOT NULL,
    [NumeroDoProtocolo] nvarchar(20) NULL,
    [SituacaoNFe] smallint NOT NULL,
    [CodigoManifestacao] smallint NOT NULL,
    [CnpjCpfDestinatario] nvarchar(14) NULL,
    [ArquivoXml] nvarchar(max) NULL,
    [TimeStamp] rowversion NOT NULL
)
GO

-- Use of each stock lot (SumarioDeMovimentoDeEstoquePorLoteDBView): the quantities that entered
-- and left it, and the first and last date it was drawn from (NULL while nothing left it).
CREATE VIEW [view_sumarioDeMovimentoDeEstoquePorLote] AS
SELECT [IdLote],
       MIN(CASE WHEN [Natureza] = 'SAIDA' THEN [DataReferencia] END) AS [PrimeiroUso],
       MAX(CASE WHEN [Natureza] = 'SAIDA' THEN [DataReferencia] END) AS [UltimoUso],
       SUM(CASE WHEN [Natureza] = 'ENTRADA' THEN [Quantidade] ELSE 0 END) AS [QuantidadeEntrada],
       SUM(CASE WHEN [Natureza] = 'SAIDA' THEN [Quantidade] ELSE 0 END) AS [QuantidadeSaida]
FROM [MovimentoDeEstoque]
WHERE [IdLote] IS NOT NULL
GROUP BY [IdLote]
GO

-- Supplier equivalences: a supplier's code or name (Valor) of a class (Classe) and the id it
-- stands for here (IdEquivalente).
CREATE TABLE [EquivalenciaFornecedor] (
    [Id] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [IdFornecedor] int NOT NULL,
    [Classe] nvarchar(60) NOT NULL,
    [Valor] nvarchar(150) NOT NULL,
    [IdEquivalente] int NOT NULL,
    [TimeStamp] rowversion NOT NULL
)
GO

-- Receivables: instalments of outgoing notes (Origem 'NF Saída', IdOrigem the note) and other
-- titles; idAnoAgricola is rewritten by the agricultural year reclassification.
CREATE TABLE [ContaAReceber] (
    [Id] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [IdEmpresa] int NOT NULL,
    [IdCliente] int NOT NULL,
    [IdAnoAgricola] int NOT NULL,
    [IdUnidadeDeNegocio] int NULL,
    [IdMoeda] int NOT NULL,
    [IdNotaFiscal] int NULL,
    [IdPrevisao] int NULL,
    [IdBoleto] int NULL,
    [Origem] nvarchar(60) NULL,
    [IdOrigem] int NULL,
    [Tipo] nvarchar(30) NULL,
    [Situacao] nvarchar(30) NULL,
    [NumeroDocumento] nvarchar(60) NULL,
    [NumeroParcela] int NOT NULL,
    [DataEmissao] datetime NULL,
    [DataVencimento] datetime NOT NULL,
    [DataFluxoDeCaixa] datetime NOT NULL,
    [ValorPrincipal] decimal(18,4) NOT NULL,
    [ValorDasRetencoes] decimal(18,4) NOT NULL,
    [ValorDeOutrosAcrescimosAReceber] decimal(18,4) NOT NULL,
    [ValorDosDescontosAAplicar] decimal(18,4) NOT NULL,
    [Observacoes] nvarchar(150) NULL,
    [TimeStamp] rowversion NOT NULL
)
GO

-- Payables; idAnoAgricola is rewritten by the agricultural year reclassification.
CREATE TABLE [ContaAPagar] (
    [Id] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [IdAnoAgricola] int NULL,
    [Origem] nvarchar(60) NULL,
    [DataEmissao] datetime NULL,
    [ValorPrincipal] decimal(18,4) NOT NULL,
    [Observacoes] nvarchar(250) NULL,
    [TimeStamp] rowversion NOT NULL
)
GO

-- Last NSU of the SEFAZ document distribution read for each recipient.
CREATE TABLE [ControleNsu] (
    [Id] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [CnpjCpfDestinatario] nvarchar(14) NOT NULL,
    [UltimoNsu] nvarchar(15) NULL,
    [TimeStamp] rowversion NOT NULL
)
GO

