-- Integration endpoints (IntegracaoAPIService). Same rules as Esquema.sql: one CREATE TABLE or
-- CREATE VIEW per batch, applied only where the object is missing.

-- Tokens of the integrators: a token gives access to the database that holds it
-- (ValidadorDeTokenDeAutenticacao).
CREATE TABLE [TokenDeAutenticacao] (
    [Id] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [Token] nvarchar(100) NOT NULL UNIQUE,
    [TimeStamp] rowversion NOT NULL
)
GO

-- Agricultural costs by production stage (CustoAgricolaPorEtapaDBView, BI): every posted
-- (not forecast) accounting entry line on the cost centre of a field (Lavoura.IdCentroDeCusto)
-- of the entry's agricultural year, as debit minus credit, with its account and, for the
-- entries of a stock movement (Origem 'MovimentoDeEstoque'), the input moved. No table of the
-- tree ties an entry to a production stage or an agricultural operation, so Etapa and Operacao
-- stay empty.
CREATE VIEW [view_custoAgricolaPorEtapa] AS
SELECT [ano].[AnoFormatado] AS [AnoAgricola],
       [lavoura].[Safra],
       [cultura].[Nome] AS [Cultura],
       [variedade].[Nome] AS [Variedade],
       [fazenda].[Nome] AS [Fazenda],
       [talhao].[Nome] AS [Talhao],
       [lavoura].[Area],
       NULL AS [Etapa],
       NULL AS [Operacao],
       [conta].[Classificacao],
       [conta].[Nome] AS [Conta],
       [insumo].[Nome] AS [Insumo],
       ISNULL([partida].[ValorDebito], 0) - ISNULL([partida].[ValorCredito], 0) AS [Valor]
FROM [PartidaContabil] [partida]
INNER JOIN [LancamentoContabil] [lancamento] ON [lancamento].[Id] = [partida].[IdLancamento]
INNER JOIN [Lavoura] [lavoura] ON [lavoura].[IdCentroDeCusto] = [partida].[IdCentroDeCusto] AND [lavoura].[IdAnoAgricola] = [lancamento].[IdAnoAgricola]
INNER JOIN [AnoAgricola] [ano] ON [ano].[Id] = [lavoura].[IdAnoAgricola]
INNER JOIN [Cultura] [cultura] ON [cultura].[Id] = [lavoura].[IdCultura]
LEFT JOIN [Variedade] [variedade] ON [variedade].[Id] = [lavoura].[IdVariedade]
INNER JOIN [Fazenda] [fazenda] ON [fazenda].[Id] = [lavoura].[IdFazenda]
INNER JOIN [Talhao] [talhao] ON [talhao].[Id] = [lavoura].[IdTalhao]
INNER JOIN [ContaContabil] [conta] ON [conta].[Id] = [partida].[IdContaContabil]
LEFT JOIN [MovimentoDeEstoque] [movimento] ON [lancamento].[Origem] = 'MovimentoDeEstoque' AND [movimento].[Id] = [lancamento].[IdOrigem]
LEFT JOIN [ItemDeEstoque] [insumo] ON [insumo].[Id] = [movimento].[IdItem]
WHERE [lancamento].[IsPrevisao] = 0
GO

-- Agricultural costs by crop phase (CustoAgricolaPorFaseDBView, BI): the same lines as
-- view_custoAgricolaPorEtapa. No table of the tree ties an entry to a crop phase or an
-- agricultural operation, so Fase and Operacao stay empty.
CREATE VIEW [view_custoAgricolaPorFase] AS
SELECT [AnoAgricola], [Safra], [Cultura], [Variedade], [Fazenda], [Talhao], [Area], [Etapa] AS [Fase],
       [Operacao], [Classificacao], [Conta], [Insumo], [Valor]
FROM [view_custoAgricolaPorEtapa]
GO

-- Data origins offered to the integrators (OrigemDeIntegracaoReader, /OrigensDeIntegracao).
CREATE TABLE [OrigemDeIntegracao] (
    [Id] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [Nome] nvarchar(100) NOT NULL,
    [TimeStamp] rowversion NOT NULL
)
GO

-- Field expenses (BIDespesaDBView, BI): every posted (not forecast) accounting entry line on the
-- cost centre of a field (Lavoura.IdCentroDeCusto) of the entry's agricultural year, with its
-- date, history and account, as debit minus credit.
CREATE VIEW [viewBI_Despesa] AS
SELECT [lancamento].[Id] AS [IdLancamento],
       [lancamento].[DataReferencia],
       [lancamento].[Historico],
       [ano].[AnoFormatado] AS [AnoAgricola],
       [lavoura].[Safra],
       [cultura].[Nome] AS [Cultura],
       [fazenda].[Nome] AS [Fazenda],
       [talhao].[Nome] AS [Talhao],
       [conta].[Classificacao],
       [conta].[Nome] AS [Conta],
       ISNULL([partida].[ValorDebito], 0) - ISNULL([partida].[ValorCredito], 0) AS [Valor]
FROM [PartidaContabil] [partida]
INNER JOIN [LancamentoContabil] [lancamento] ON [lancamento].[Id] = [partida].[IdLancamento]
INNER JOIN [Lavoura] [lavoura] ON [lavoura].[IdCentroDeCusto] = [partida].[IdCentroDeCusto] AND [lavoura].[IdAnoAgricola] = [lancamento].[IdAnoAgricola]
INNER JOIN [AnoAgricola] [ano] ON [ano].[Id] = [lavoura].[IdAnoAgricola]
INNER JOIN [Cultura] [cultura] ON [cultura].[Id] = [lavoura].[IdCultura]
INNER JOIN [Fazenda] [fazenda] ON [fazenda].[Id] = [lavoura].[IdFazenda]
INNER JOIN [Talhao] [talhao] ON [talhao].[Id] = [lavoura].[IdTalhao]
INNER JOIN [ContaContabil] [conta] ON [conta].[Id] = [partida].[IdContaContabil]
WHERE [lancamento].[IsPrevisao] = 0
GO

-- Budgets (OrcamentoReader, /OrcadoRealizado): a budget is known by its number and version and
-- covers a period; each of its amounts (VerbaDeOrcamento) is budgeted for an account in the
-- month of Competencia.
CREATE TABLE [Orcamento] (
    [Id] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [Numero] int NOT NULL,
    [Versao] int NOT NULL,
    [DataInicial] datetime NOT NULL,
    [DataFinal] datetime NOT NULL,
    [TimeStamp] rowversion NOT NULL
)
GO

CREATE TABLE [VerbaDeOrcamento] (
    [Id] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [IdOrcamento] int NOT NULL REFERENCES [Orcamento] ([Id]),
    [IdContaContabil] int NOT NULL,
    [Competencia] datetime NOT NULL,
    [Valor] decimal(18,2) NOT NULL,
    [TimeStamp] rowversion NOT NULL
)
GO

-- Financing contracts (RelatorioDeFinanciamentosReader, /ParcelasDeFinanciamentos): the lender
-- (IdFornecedor), the terms, and one row per instalment, each paid through its payable.
CREATE TABLE [ContratoDeFinanciamento] (
    [Id] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [Numero] nvarchar(30) NOT NULL,
    [IdEmpresa] int NOT NULL,
    [IdFornecedor] int NOT NULL,
    [IdCategoria] int NULL,
    [DataDaContratacao] datetime NOT NULL,
    [Objeto] nvarchar(250) NULL,
    [Garantia] nvarchar(250) NULL,
    [TipoDeRecurso] nvarchar(50) NULL,
    [TaxaEfetivaDeJuros] decimal(18,6) NOT NULL,
    [ValorTomado] decimal(18,2) NOT NULL,
    [ValorTotalDoInvestimento] decimal(18,2) NOT NULL,
    [IdMoeda] int NULL,
    [TaxaDeCambioInicial] decimal(18,6) NULL,
    [IdSituacaoDoCambio] int NULL,
    [IdAnoAgricola] int NULL,
    [IdUnidadeDeNegocio] int NULL,
    [IdImovelRural] int NULL,
    [IdContaCredito] int NULL,
    [TimeStamp] rowversion NOT NULL
)
GO

CREATE TABLE [ParcelaDeContratoDeFinanciamento] (
    [Id] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [IdContrato] int NOT NULL REFERENCES [ContratoDeFinanciamento] ([Id]),
    [NumeroParcela] nvarchar(10) NOT NULL,
    [DataVencimento] datetime NOT NULL,
    [ValorPrincipal] decimal(18,2) NOT NULL,
    [ValorDosJuros] decimal(18,2) NOT NULL,
    [ValorOutrosAcrescimosEDescontos] decimal(18,2) NOT NULL,
    [ValorPrincipalEmMoedaEstrangeira] decimal(18,2) NULL,
    [ValorDosJurosEmMoedaEstrangeira] decimal(18,2) NULL,
    [IdContaAPagar] int NULL,
    [TimeStamp] rowversion NOT NULL
)
GO

ALTER TABLE [ImovelRural] ADD [Matricula] nvarchar(30) NULL
GO
