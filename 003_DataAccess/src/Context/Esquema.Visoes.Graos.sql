-- Views of the grain and management accounting areas that read tables of areas whose scripts
-- run after Esquema.Graos.sql (SQL Server checks the tables of a view when it is created, so
-- these come after every area script). Same rules as Esquema.sql.

-- Management accounting entries for BI (BILancamentoContabilDBView): one row per partida with
-- the names of its company, year, account, client or supplier, business unit and cost centre,
-- and, when the cost centre is a crop's, the farm, plot, crop, harvest, variety and area.
-- ValorTotal is the debit less the credit.
CREATE VIEW [viewBI_LancamentoContabil] AS
SELECT [lancamento].[Id] AS [IdLancamento],
       [lancamento].[DataReferencia],
       [lancamento].[Historico],
       [partida].[Historico] AS [ComplementoDoHistorico],
       [lancamento].[NumeroDocumento],
       [lancamento].[Origem],
       [lancamento].[IdOrigem],
       [empresa].[RazaoSocial] AS [RazaoSocialEmpresa],
       [empresa].[Nome] AS [NomeFantasiaEmpresa],
       [ano].[AnoFormatado] AS [AnoAgricola],
       [conta].[Classificacao],
       [conta].[Nome] AS [ContaContabil],
       CONVERT(int, [conta].[CodigoReduzido]) AS [CodigoReduzido],
       [clifor].[Nome] AS [RazaoSocialClifor],
       [clifor].[NomeFantasia] AS [NomeFantasiaClifor],
       [unidade].[Nome] AS [UnidadeDeNegocio],
       [centro].[Nome] AS [CentroDeCusto],
       [fazenda].[Nome] AS [Fazenda],
       [talhao].[Nome] AS [Talhao],
       [cultura].[Nome] AS [Cultura],
       [lavoura].[Safra],
       [variedade].[Nome] AS [Variedade],
       [lavoura].[Area] AS [AreaLavoura],
       ISNULL([partida].[ValorDebito], 0) - ISNULL([partida].[ValorCredito], 0) AS [ValorTotal],
       ISNULL([partida].[ValorDebito], 0) AS [ValorDebito],
       ISNULL([partida].[ValorCredito], 0) AS [ValorCredito]
FROM [LancamentoContabil] [lancamento]
INNER JOIN [PartidaContabil] [partida] ON [partida].[IdLancamento] = [lancamento].[Id]
LEFT JOIN [Empresa] [empresa] ON [empresa].[Id] = [lancamento].[IdEmpresa]
LEFT JOIN [AnoAgricola] [ano] ON [ano].[Id] = [lancamento].[IdAnoAgricola]
LEFT JOIN [ContaContabil] [conta] ON [conta].[Id] = [partida].[IdContaContabil]
LEFT JOIN [ClienteFornecedor] [clifor] ON [clifor].[Id] = [partida].[IdClienteFornecedor]
LEFT JOIN [UnidadeDeNegocio] [unidade] ON [unidade].[Id] = [partida].[IdUnidadeDeNegocio]
LEFT JOIN [CentroDeCusto] [centro] ON [centro].[Id] = [partida].[IdCentroDeCusto]
LEFT JOIN [Lavoura] [lavoura] ON [lavoura].[IdCentroDeCusto] = [partida].[IdCentroDeCusto]
LEFT JOIN [Fazenda] [fazenda] ON [fazenda].[Id] = [lavoura].[IdFazenda]
LEFT JOIN [Talhao] [talhao] ON [talhao].[Id] = [lavoura].[IdTalhao]
LEFT JOIN [Cultura] [cultura] ON [cultura].[Id] = [lavoura].[IdCultura]
LEFT JOIN [Variedade] [variedade] ON [variedade].[Id] = [lavoura].[IdVariedade]
GO

-- Receivables of grain sales with the sale contracts they come from
-- (RelacaoContaAReceberContratoDeVendaDeGraosDBView): the receivable's invoice has items
-- apportioned to the contract. A receivable of an invoice apportioned to several contracts has
-- one row per contract.
CREATE VIEW [view_relacaoContaAReceberContratoDeVendaDeGraos] AS
SELECT DISTINCT [conta].[Id] AS [IdContaAReceber],
       [contrato].[Id] AS [IdContrato],
       [contrato].[Numero] AS [NumeroDoContrato]
FROM [ContaAReceber] [conta]
INNER JOIN [ItemDeNotaFiscalDeSaida] [item] ON [item].[IdNota] = [conta].[IdNotaFiscal]
INNER JOIN [ApropriacaoDeItemDeNotaFiscalDeSaidaAContratoDeVenda] [apropriacao] ON [apropriacao].[IdItemDeNota] = [item].[Id]
INNER JOIN [ContratoDeVendaDeGraos] [contrato] ON [contrato].[Id] = [apropriacao].[IdContrato]
GO
