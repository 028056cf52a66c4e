-- Packing house: production orders, raw material intakes, technical sheets, pallets and boxes,
-- packers with their targets and prizes, raw material discards and delivery confirmations, the
-- packing houses and their cost centres; the processes (approval workflows) with their events;
-- and the tags.

-- Boxes scanned onto a production pallet; the key is given by the program (IdProvider).
CREATE TABLE [CaixaPacking] (
    [Id] int NOT NULL PRIMARY KEY,
    [IdEmbaladeira] int NOT NULL,
    [IdPalletDaProducao] int NOT NULL,
    [DataEHoraDaBipagem] datetime NOT NULL,
    [TimeStamp] rowversion NOT NULL
)
GO

-- Delivery confirmation of an outbound invoice, with the recipient's entry documents.
CREATE TABLE [ConfirmacaoDeEntrega] (
    [Id] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [IdNota] int NOT NULL,
    [DataDaEntrega] datetime NOT NULL,
    [NumeroNFEntrada] nvarchar(50) NULL,
    [NumeroRomaneioEntrada] nvarchar(50) NULL,
    [NumeroTicketEntrada] nvarchar(50) NULL,
    [Observacoes] nvarchar(max) NULL,
    [TimeStamp] rowversion NOT NULL
)
GO

-- Daily production target of one packer.
CREATE TABLE [MetaDeEmbaladeira] (
    [Id] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [IdEmbaladeira] int NOT NULL,
    [DataDeReferencia] datetime NOT NULL,
    [ProducaoKg] decimal(18,4) NOT NULL,
    [TimeStamp] rowversion NOT NULL
)
GO

-- Overall production target of the packing house for a period.
CREATE TABLE [MetaDeProducaoPacking] (
    [Id] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [DataInicial] datetime NOT NULL,
    [DataFinal] datetime NOT NULL,
    [ProducaoKg] decimal(18,4) NOT NULL,
    [TimeStamp] rowversion NOT NULL
)
GO

CREATE TABLE [EtapaDeProducao] (
    [Id] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [Nome] nvarchar(100) NOT NULL,
    [TimeStamp] rowversion NOT NULL
)
GO

-- Processes and their events; keys given by the program (IdProvider).
CREATE TABLE [Processo] (
    [Id] int NOT NULL PRIMARY KEY,
    [Origem] nvarchar(100) NULL,
    [IdOrigem] int NULL,
    [Operacao] nvarchar(100) NULL,
    [Situacao] nvarchar(50) NULL,
    [DadosOriginais] nvarchar(max) NULL,
    [TimeStamp] rowversion NOT NULL
)
GO

CREATE TABLE [EventoDeProcesso] (
    [Id] int NOT NULL PRIMARY KEY,
    [IdProcesso] int NOT NULL,
    [IdUsuario] int NOT NULL,
    [DataEHora] datetime NOT NULL,
    [Dados] nvarchar(max) NULL,
    [Comentarios] nvarchar(max) NULL,
    [TimeStamp] rowversion NOT NULL
)
GO

-- One row per process with its first event (creation) and its last one (latest update), by
-- event number, and the names of the users who made them. A process with no event yet is left
-- out.
CREATE VIEW [view_processo] AS
SELECT
    [p].[Id],
    [p].[TimeStamp],
    [p].[Origem],
    ISNULL([p].[IdOrigem], 0) AS [IdOrigem],
    [p].[Operacao],
    [p].[Situacao],
    [c].[Dados] AS [DadosCriacao],
    [c].[Id] AS [IdEventoCriacao],
    [c].[DataEHora] AS [DataEHoraCriacao],
    [c].[IdUsuario] AS [IdUsuarioCriacao],
    [uc].[Nome] AS [NomeUsuarioCriacao],
    [a].[Id] AS [IdEventoAtualizacao],
    [a].[DataEHora] AS [DataEHoraAtualizacao],
    [a].[IdUsuario] AS [IdUsuarioAtualizacao],
    [ua].[Nome] AS [NomeUsuarioAtualizacao]
FROM [Processo] [p]
INNER JOIN [EventoDeProcesso] [c] ON [c].[Id] = (SELECT MIN([e].[Id]) FROM [EventoDeProcesso] [e] WHERE [e].[IdProcesso] = [p].[Id])
INNER JOIN [EventoDeProcesso] [a] ON [a].[Id] = (SELECT MAX([e].[Id]) FROM [EventoDeProcesso] [e] WHERE [e].[IdProcesso] = [p].[Id])
LEFT OUTER JOIN [Usuario] [uc] ON [uc].[Id] = [c].[IdUsuario]
LEFT OUTER JOIN [Usuario] [ua] ON [ua].[Id] = [a].[IdUsuario]
GO

-- Delivery confirmation of a production pallet; the key is given by the program (IdProvider).
CREATE TABLE [ConfirmacaoDeEntregaPacking] (
    [Id] int NOT NULL PRIMARY KEY,
    [IdOrdemDeProducao] int NOT NULL,
    [IdPalletDaProducao] int NOT NULL,
    [DataEHora] datetime NOT NULL,
    [NomeDoRecebedor] nvarchar(100) NULL,
    [IsProblema] bit NOT NULL,
    [Observacoes] nvarchar(max) NULL,
    [TimeStamp] rowversion NOT NULL
)
GO

-- Raw material discarded in a production order, in kg per stage; the key is given by the
-- program (IdProvider).
CREATE TABLE [DescarteDeMateriaPrimaPacking] (
    [Id] int NOT NULL PRIMARY KEY,
    [IdOrdemDeProducao] int NOT NULL,
    [DescartePreLimpeza] decimal(18,4) NULL,
    [DescarteDeColheita] decimal(18,4) NULL,
    [DescarteDeEmbalamento] decimal(18,4) NULL,
    [TimeStamp] rowversion NOT NULL
)
GO

-- Prize policies of the packers and their production bands.
CREATE TABLE [PoliticaDePremiacaoEmbaladeiras] (
    [Id] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [DataInicial] datetime NOT NULL,
    [DataFinal] datetime NOT NULL,
    [TimeStamp] rowversion NOT NULL
)
GO

CREATE TABLE [FaixaDePremiacaoEmbaladeiras] (
    [Id] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [IdPolitica] int NOT NULL,
    [ProducaoInicialKg] decimal(18,4) NOT NULL,
    [ProducaoFinalKg] decimal(18,4) NOT NULL,
    [ValorPremioPorKg] decimal(18,4) NOT NULL,
    [TimeStamp] rowversion NOT NULL
)
GO

CREATE TABLE [PackingHouse] (
    [Id] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [Nome] nvarchar(100) NOT NULL,
    [Sigla] nvarchar(20) NULL,
    [IdEmpresa] int NOT NULL,
    [IdUnidadeDeNegocio] int NOT NULL,
    [IdCentroDeCustos] int NULL,
    [Ativa] bit NOT NULL,
    [InscricaoEstadual] nvarchar(50) NULL,
    [IdInscricaoEstadual] int NULL,
    [IdLocalDeArmazenagem] int NULL,
    [TimeStamp] rowversion NOT NULL
)
GO

-- Packers of the packing houses; one with no employee id is outsourced.
CREATE TABLE [Embaladeira] (
    [Id] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [Nome] nvarchar(100) NOT NULL,
    [IdPackingHouse] int NOT NULL,
    [IdFuncionario] int NULL,
    [TimeStamp] rowversion NOT NULL
)
GO

-- Tags: free classifications the user defines, their values and the screens they appear on.
CREATE TABLE [Tag] (
    [Id] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [Nome] nvarchar(100) NOT NULL,
    [TimeStamp] rowversion NOT NULL
)
GO

CREATE TABLE [ValorDeTag] (
    [Id] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [IdTag] int NOT NULL,
    [Valor] nvarchar(100) NOT NULL,
    [TimeStamp] rowversion NOT NULL
)
GO

CREATE TABLE [AssociacaoDeTag] (
    [Id] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [IdTag] int NOT NULL,
    [Tela] nvarchar(100) NOT NULL,
    [Rotulo] nvarchar(100) NULL,
    [Obrigatorio] bit NOT NULL,
    [TimeStamp] rowversion NOT NULL
)
GO

-- Cost centres (the packing house's production is accounted on its cost centre).
CREATE TABLE [CentroDeCusto] (
    [Id] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [Nome] nvarchar(200) NOT NULL,
    [Tipo] nvarchar(50) NULL,
    [Ativo] bit NOT NULL,
    [IdUnidade] int NOT NULL,
    [IdUnidadeDeMedida] int NULL,
    [Capacidade] decimal(18,4) NULL,
    [QuantidadeProduzida] decimal(18,4) NULL,
    [TimeStamp] rowversion NOT NULL
)
GO

-- Technical sheets of packed products and the packaging items one box takes.
CREATE TABLE [FichaTecnicaPacking] (
    [Id] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [Descricao] nvarchar(200) NOT NULL,
    [IdProduto] int NOT NULL,
    [PesoLiquido] decimal(18,4) NOT NULL,
    [TimeStamp] rowversion NOT NULL
)
GO

CREATE TABLE [ItemDeFichaTecnicaPacking] (
    [Id] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [IdFichaTecnica] int NOT NULL,
    [IdItemDeEstoque] int NOT NULL,
    [Quantidade] decimal(18,4) NOT NULL,
    [TimeStamp] rowversion NOT NULL
)
GO

-- Pallets produced in the production orders.
CREATE TABLE [PalletDaProducaoPacking] (
    [Id] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [IdOrdemDeProducao] int NOT NULL,
    [NumeroDoPallet] int NOT NULL,
    [IdFichaTecnica] int NOT NULL,
    [Caixas] int NOT NULL,
    [Volume] decimal(18,4) NOT NULL,
    [IdUltimoEvento] int NULL,
    [DataDaConfirmacao] datetime NULL,
    [IdNotaFiscalDeRemessa] int NULL,
    [TimeStamp] rowversion NOT NULL
)
GO

-- Production orders of the packing houses.
CREATE TABLE [OrdemDeProducaoPacking] (
    [Id] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [IdPackingHouse] int NULL,
    [IdLavouraDeOrigem1] int NULL,
    [IdLavouraDeOrigem2] int NULL,
    [IdCliente] int NULL,
    [IdProduto] int NULL,
    [IdFichaTecnica1] int NULL,
    [IdFichaTecnica2] int NULL,
    [IdFichaTecnica3] int NULL,
    [IdImportador] int NULL,
    [NomeImportador] nvarchar(150) NULL,
    [IdLocalDeArmazenagemEmbalagens] int NOT NULL,
    [DataDeLancamento] datetime NOT NULL,
    [TimeStamp] rowversion NOT NULL
)
GO

-- Raw material received for a production order from one field.
CREATE TABLE [EntradaDeMateriaPrimaPacking] (
    [Id] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [IdOrdemDeProducao] int NOT NULL,
    [IdLavoura] int NOT NULL,
    [DataDaEntrada] datetime NOT NULL,
    [NumeroDeContentores] int NULL,
    [PesoMedioPorContentor] decimal(18,4) NULL,
    [PesoLiquido] int NULL,
    [TimeStamp] rowversion NOT NULL
)
GO
