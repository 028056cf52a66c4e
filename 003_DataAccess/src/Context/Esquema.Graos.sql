-- Schema of the grain, management accounting and feed areas (SQL Server). Same rules as
-- Esquema.sql: batches separated by GO lines, one table or view each, applied only where the
-- object is missing.

-- Livestock locations; each holds lots of animals.
CREATE TABLE [LocalDePecuaria] (
    [Id] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [Nome] nvarchar(100) NOT NULL,
    [TimeStamp] rowversion NOT NULL
)
GO

-- Lots of animals. The key is given by the application (IdProvider), not by the database.
CREATE TABLE [LoteDeAnimais] (
    [Id] int NOT NULL PRIMARY KEY,
    [IdLocal] int NOT NULL,
    [Numero] nvarchar(20) NOT NULL,
    [TimeStamp] rowversion NOT NULL
)
GO

-- Reception cost tables of a stock item; their bands give the cost by moisture.
CREATE TABLE [TabelaDeCustosDeRecepcao] (
    [Id] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [Nome] nvarchar(100) NOT NULL,
    [IdItemDeEstoque] int NOT NULL,
    [Ativa] bit NOT NULL,
    [TimeStamp] rowversion NOT NULL
)
GO

-- Moisture bands of a reception cost table: up to Umidade percent, the cost per tonne or the
-- percentage of product retained.
CREATE TABLE [FaixaDeCustoDeRecepcao] (
    [Id] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [IdTabela] int NOT NULL,
    [Umidade] decimal(18,4) NOT NULL,
    [CustoPorTonelada] decimal(18,4) NOT NULL,
    [PercDeRetencao] decimal(18,4) NOT NULL,
    [TimeStamp] rowversion NOT NULL
)
GO

-- Grain storage contracts: one per storage location (ContratoDeArmazenagemBO.Valida).
CREATE TABLE [ContratoDeArmazenagem] (
    [Id] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [Data] datetime NOT NULL,
    [IdAnoAgricola] int NULL,
    [Safra] nvarchar(20) NULL,
    [IdEmpresa] int NOT NULL,
    [IdCliente] int NULL,
    [IdLocalDeArmazenagem] int NOT NULL,
    [IdUnidadeDeNegocio] int NULL,
    [Ativo] bit NOT NULL,
    [TimeStamp] rowversion NOT NULL
)
GO

-- Products of a storage contract. The charging methods hold the texts of
-- Constants.FormasDeCobrancaDeCustosDeRecepcao / DeArmazenagem.
CREATE TABLE [ProdutoDeContratoDeArmazenagem] (
    [Id] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [IdContrato] int NOT NULL,
    [IdItemDeEstoque] int NOT NULL,
    [IdTabelaDeCustosDeRecepcao] int NULL,
    [QuantidadeContratada] decimal(18,4) NOT NULL,
    [FormaDeCobrancaDosCustosDeRecepcao] nvarchar(50) NULL,
    [FormaDeCobrancaDosCustosDeArmazenagem] nvarchar(50) NULL,
    [TaxaDeArmazenagem] decimal(18,4) NULL,
    [PercentagemDeQuebraTecnica] decimal(18,4) NULL,
    [TimeStamp] rowversion NOT NULL
)
GO

-- Ingredients of a feed batch (legacy class Domain.entity.IngredienteDeBatelada).
CREATE TABLE [IngredienteDeBatelada] (
    [Id] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [IdBatelada] int NOT NULL,
    [IdProduto] int NOT NULL,
    [Quantidade] decimal(18,4) NOT NULL,
    [TimeStamp] rowversion NOT NULL
)
GO

-- Ingredients of a feed formula (legacy class Domain.entity.ItemDeFormulaDeRacao).
CREATE TABLE [ItemDeFormulaDeRacao] (
    [Id] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [IdFormulaDeRacao] int NOT NULL,
    [IdProduto] int NOT NULL,
    [Quantidade] decimal(18,4) NOT NULL,
    [TimeStamp] rowversion NOT NULL
)
GO

-- Agricultural years: twelve months from the month of the MES_INICIAL_DO_ANO_AGRICOLA parameter.
CREATE TABLE [AnoAgricola] (
    [Id] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [AnoFormatado] nvarchar(9) NOT NULL,
    [DataInicial] datetime NOT NULL,
    [DataFinal] datetime NOT NULL,
    [TimeStamp] rowversion NOT NULL
)
GO

-- Management accounting entries (headers); Origem and IdOrigem name the document that
-- generated the entry, for example 'Romaneio' and the slip's Id.
CREATE TABLE [LancamentoContabil] (
    [Id] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [IdEmpresa] int NOT NULL,
    [IdAnoAgricola] int NOT NULL,
    [DataReferencia] datetime NOT NULL,
    [Historico] nvarchar(150) NOT NULL,
    [NumeroDocumento] nvarchar(100) NULL,
    [Origem] nvarchar(50) NOT NULL,
    [IdOrigem] int NOT NULL,
    [Valor] decimal(18,2) NULL,
    [QuantidadeTotal] decimal(18,4) NULL,
    [IsPrevisao] bit NOT NULL,
    [IsTransferenciaDeSaldo] bit NOT NULL,
    [IdUsuario] int NULL,
    [DataEHoraAtualizacao] datetime NULL,
    [TimeStamp] rowversion NOT NULL
)
GO

-- Lines of the management accounting entries: a debit or a credit on an account.
CREATE TABLE [PartidaContabil] (
    [Id] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [IdLancamento] int NOT NULL,
    [DataReferencia] datetime NULL,
    [IdContaContabil] int NOT NULL,
    [IdCentroDeCusto] int NULL,
    [IdUnidadeDeNegocio] int NULL,
    [IdClienteFornecedor] int NULL,
    [IdImovelRural] int NULL,
    [TipoDeVinculo] nvarchar(50) NULL,
    [IdVinculo] int NULL,
    [Historico] nvarchar(150) NULL,
    [Quantidade] decimal(18,4) NULL,
    [ValorDebito] decimal(18,2) NULL,
    [ValorCredito] decimal(18,2) NULL,
    [TimeStamp] rowversion NOT NULL
)
GO

-- Movement of each stock lot (MovimentoDeEstoquePorLoteDBView): the quantities that entered and
-- left it and the first and last date it moved, in or out.
CREATE VIEW [view_movimentoDeEstoquePorLote] AS
SELECT [IdLote],
       MIN([DataReferencia]) AS [PrimeiroUso],
       MAX([DataReferencia]) AS [UltimoUso],
       SUM(CASE WHEN [Natureza] = 'ENTRADA' THEN [Quantidade] ELSE 0 END) AS [QuantidadeEntrada],
       SUM(CASE WHEN [Natureza] = 'SAIDA' THEN [Quantidade] ELSE 0 END) AS [QuantidadeSaida]
FROM [MovimentoDeEstoque]
WHERE [IdLote] IS NOT NULL
GROUP BY [IdLote]
GO

-- Weighings of trucks on the scales; NumeroDoTicket runs per scale.
CREATE TABLE [Pesagem] (
    [Id] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [IdBalanca] int NOT NULL,
    [NumeroDoTicket] int NOT NULL,
    [TipoDeMovimentacao] nvarchar(20) NULL,
    [NomeDoMotorista] nvarchar(100) NULL,
    [PrimeiraPlaca] nvarchar(10) NULL,
    [SegundaPlaca] nvarchar(10) NULL,
    [DataEHoraDaEntrada] datetime NOT NULL,
    [DataEHoraDaSaida] datetime NULL,
    [PesoNaEntrada] decimal(18,4) NOT NULL,
    [PesoNaSaida] decimal(18,4) NULL,
    [PesoLiquido] decimal(18,4) NULL,
    [DataEHoraDaEmissaoDoTicket] datetime NULL,
    [DataEHoraDoCancelamento] datetime NULL,
    [IdItemDeEstoque] int NULL,
    [IdLavoura] int NULL,
    [Observacoes] nvarchar(500) NULL,
    [TimeStamp] rowversion NOT NULL
)
GO

-- Documents linked to each weighing (VinculosDePesagemDBView): the stock movements that carry
-- the weighing, counted by originating document, with the quantities they put in and took out.
CREATE VIEW [view_vinculosDePesagem] AS
SELECT [IdPesagem],
       COUNT(DISTINCT ISNULL([Origem], '') + ':' + CONVERT(nvarchar(20), [IdOrigem])) AS [NumeroDeDocumentos],
       SUM(CASE WHEN [Natureza] = 'ENTRADA' THEN [Quantidade] ELSE 0 END) AS [PesoVinculadoEntrada],
       SUM(CASE WHEN [Natureza] = 'SAIDA' THEN [Quantidade] ELSE 0 END) AS [PesoVinculadoSaida]
FROM [MovimentoDeEstoque]
WHERE [IdPesagem] IS NOT NULL
GROUP BY [IdPesagem]
GO

-- Movements of the livestock herd (livestock API: SalvaMovimentoDeRebanho): animals entering
-- (Natureza 'ENTRADA') or leaving ('SAIDA') a lot of a livestock location, with the company,
-- the animal transit permit (GTA) and the document behind them.
CREATE TABLE [MovimentoDeRebanho] (
    [Id] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [Data] datetime NOT NULL,
    [IdEmpresa] int NOT NULL,
    [IdLocal] int NOT NULL,
    [IdLote] int NOT NULL,
    [IdTipoDeMovimento] int NOT NULL,
    [Natureza] nvarchar(10) NOT NULL,
    [NumeroDeAnimais] int NOT NULL,
    [Peso] decimal(18,4) NULL,
    [GanhoDePeso] decimal(18,4) NULL,
    [NumeroDaGTA] nvarchar(20) NULL,
    [IdEmpresaGTA] int NULL,
    [NumeroDocumento] nvarchar(60) NULL,
    [IdTransferencia] int NULL,
    [IdPesagemVacinacao] int NULL,
    [TimeStamp] rowversion NOT NULL
)
GO

-- Lots of animals with their period (LoteDeAnimaisDBView): the date of their first movement
-- and, once every animal that entered has left, the date of the last one. A lot that never
-- moved has no entry date and is not listed.
CREATE VIEW [view_loteDeAnimais] AS
SELECT [lote].[Id] AS [IdLote],
       [lote].[IdLocal],
       [lote].[Numero],
       MIN([movimento].[Data]) AS [DataDaEntrada],
       CASE WHEN SUM(CASE WHEN [movimento].[Natureza] = 'ENTRADA' THEN [movimento].[NumeroDeAnimais] ELSE -[movimento].[NumeroDeAnimais] END) <= 0
            THEN MAX([movimento].[Data]) END AS [DataDaSaida]
FROM [LoteDeAnimais] [lote]
INNER JOIN [MovimentoDeRebanho] [movimento] ON [movimento].[IdLote] = [lote].[Id]
GROUP BY [lote].[Id], [lote].[IdLocal], [lote].[Numero]
GO

-- Business units a user may act for.
CREATE TABLE [PermissaoDeAcessoAUnidadeDeNegocio] (
    [Id] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [IdUsuario] int NOT NULL,
    [IdUnidadeDeNegocio] int NOT NULL,
    [TimeStamp] rowversion NOT NULL
)
GO

-- Feed batches: the quantity of one feed item to produce on a day and the quantity produced.
CREATE TABLE [BateladaDeRacao] (
    [Id] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [DataDeProducao] datetime NOT NULL,
    [NumeroDaBatelada] int NOT NULL,
    [IdItemDeEstoque] int NOT NULL,
    [QuantidadeAProduzir] decimal(18,4) NOT NULL,
    [QuantidadeProduzida] decimal(18,4) NULL,
    [TimeStamp] rowversion NOT NULL
)
GO

-- Ingredient lots consumed by the feed batches (ConsumoDeIngredienteDeRacaoPorLoteDBView): the
-- exits of origin ProducaoDeRacao that name a lot, with their batch and produced feed. No table
-- of this program records feed orders or the farms they are for, so the order and farm columns
-- are empty.
CREATE VIEW [view_consumoDeIngredienteDeRacaoPorLote] AS
SELECT [batelada].[DataDeProducao],
       [batelada].[NumeroDaBatelada],
       [batelada].[IdItemDeEstoque] AS [IdProduto],
       CAST(NULL AS int) AS [IdPedido],
       CAST(NULL AS datetime) AS [DataDeEmissaoDoPedido],
       CAST(NULL AS int) AS [IdGranja],
       [movimento].[IdItem] AS [IdIngrediente],
       [movimento].[IdLote],
       [batelada].[QuantidadeProduzida],
       [movimento].[Quantidade] AS [QuantidadeDeIngredienteUtilizada],
       CAST(NULL AS nvarchar(100)) AS [NomeDaGranja],
       [produto].[Nome] AS [NomeDoProduto]
FROM [MovimentoDeEstoque] [movimento]
INNER JOIN [BateladaDeRacao] [batelada] ON [batelada].[Id] = [movimento].[IdOrigem]
INNER JOIN [ItemDeEstoque] [produto] ON [produto].[Id] = [batelada].[IdItemDeEstoque]
WHERE [movimento].[Origem] = 'ProducaoDeRacao'
  AND [movimento].[Natureza] = 'SAIDA'
  AND [movimento].[IdLote] IS NOT NULL
GO

-- Storage costs by fortnight of a stock item at a storage location (quantities in kg).
CREATE TABLE [CustoDeArmazenagem] (
    [Id] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [IdLocalDeArmazenagem] int NOT NULL,
    [IdItemDeEstoque] int NOT NULL,
    [Ano] int NOT NULL,
    [Mes] int NOT NULL,
    [NumeroDaQuinzena] int NOT NULL,
    [Entradas] int NOT NULL,
    [Saidas] int NOT NULL,
    [Estoque] int NOT NULL,
    [BaseDeCalculo] int NOT NULL,
    [QuebraTecnica] int NOT NULL,
    [RetencaoRecepcao] int NOT NULL,
    [RetencaoArmazenagem] int NOT NULL,
    [CustoRecepcao] decimal(18,2) NOT NULL,
    [CustoArmazenagem] decimal(18,2) NOT NULL,
    [IdFaturavel] int NULL,
    [TimeStamp] rowversion NOT NULL
)
GO
