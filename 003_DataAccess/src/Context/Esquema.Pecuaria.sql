-- The herd movements as the herd report reads them (MovimentoDeAnimalDBView): the animals and
-- weight of each movement on its entry or exit side, with the location, the lot and the company
-- of the transit permit (GTA).
CREATE VIEW [view_movimentoDeAnimal] AS
SELECT [movimento].[Id] AS [IdMovimentoDeRebanho],
       [movimento].[Data],
       [movimento].[IdEmpresa],
       [movimento].[IdLocal],
       [local].[Nome] AS [NomeDoLocal],
       [movimento].[IdLote],
       [lote].[Numero] AS [NumeroDoLote],
       [movimento].[IdTipoDeMovimento],
       [movimento].[Natureza],
       [movimento].[NumeroDaGTA],
       [movimento].[IdEmpresaGTA],
       [empresaGTA].[Nome] AS [NomeDaEmpresaGTA],
       [movimento].[NumeroDocumento],
       [movimento].[IdTransferencia],
       [movimento].[IdPesagemVacinacao],
       CASE WHEN [movimento].[Natureza] = 'ENTRADA' THEN [movimento].[NumeroDeAnimais] ELSE 0 END AS [NumeroDeAnimaisEntrada],
       CASE WHEN [movimento].[Natureza] = 'SAIDA' THEN [movimento].[NumeroDeAnimais] ELSE 0 END AS [NumeroDeAnimaisSaida],
       CASE WHEN [movimento].[Natureza] = 'ENTRADA' THEN ISNULL([movimento].[Peso], 0) ELSE 0 END AS [PesoEntrada],
       ISNULL([movimento].[GanhoDePeso], 0) AS [GanhoDePeso],
       CASE WHEN [movimento].[Natureza] = 'SAIDA' THEN ISNULL([movimento].[Peso], 0) ELSE 0 END AS [PesoSaida]
FROM [MovimentoDeRebanho] [movimento]
INNER JOIN [LocalDePecuaria] [local] ON [local].[Id] = [movimento].[IdLocal]
INNER JOIN [LoteDeAnimais] [lote] ON [lote].[Id] = [movimento].[IdLote]
LEFT JOIN [Empresa] [empresaGTA] ON [empresaGTA].[Id] = [movimento].[IdEmpresaGTA]
GO

-- Animals of the herd, identified by their code (ear tag), in their current lot.
CREATE TABLE [Animal] (
    [Id] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [Codigo] nvarchar(30) NOT NULL,
    [IdLote] int NOT NULL,
    [Raca] nvarchar(50) NULL,
    [Sexo] nvarchar(10) NULL,
    [DataDeNascimento] datetime NULL,
    [TimeStamp] rowversion NOT NULL
)
GO

-- Weighings of an animal (kg), possibly taken at a weighing/vaccination of the herd.
CREATE TABLE [PesagemDeAnimal] (
    [Id] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [IdAnimal] int NOT NULL,
    [Data] datetime NOT NULL,
    [Peso] decimal(18,4) NOT NULL,
    [IdPesagemVacinacao] int NULL,
    [TimeStamp] rowversion NOT NULL
)
GO

-- Feed consumed by a lot of animals: the feed item leaves its storage location (stock movement
-- with origin ConsumoDeRacoes) at the location's average cost.
CREATE TABLE [ConsumoDeRacoes] (
    [Id] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [Data] datetime NOT NULL,
    [IdEmpresa] int NOT NULL,
    [IdLote] int NOT NULL,
    [IdItemDeEstoque] int NOT NULL,
    [IdLocalDeArmazenagem] int NOT NULL,
    [Quantidade] decimal(18,4) NOT NULL,
    [Valor] decimal(18,2) NOT NULL,
    [TimeStamp] rowversion NOT NULL
)
GO
