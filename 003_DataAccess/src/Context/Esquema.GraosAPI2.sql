-- Grain delivery slips (romaneios): the year, harvest and product, the origin (own field, IdLavoura,
-- or a producer, by state registration) with its slip and invoice numbers, the destination (client or
-- storage location) with its slip and invoice numbers, the net weight and moisture observed at
-- destination, and the carrier (IdTransportador, a ClienteFornecedor) with the net freight and its payment
-- authorisation.
CREATE TABLE [Romaneio] (
    [Id] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [Identificador] nvarchar(30) NULL,
    [Data] datetime NOT NULL,
    [IdAnoAgricola] int NOT NULL,
    [Safra] nvarchar(20) NULL,
    [IdItemDeEstoque] int NOT NULL,
    [TipoDeOrigem] nvarchar(20) NULL,
    [IdLavoura] int NULL,
    [InscricaoEstadual] nvarchar(20) NULL,
    [NumeroRomaneioOrigem] int NULL,
    [NumeroNotaFiscalOrigem] nvarchar(20) NULL,
    [IdCliente] int NULL,
    [IdLocalDestino] int NULL,
    [NumeroRomaneioDestino] int NULL,
    [NumeroNotaFiscalDestino] nvarchar(20) NULL,
    [PesoLiquidoDestino] int NOT NULL DEFAULT 0,
    [PercentagemDeUmidade] decimal(18,4) NOT NULL DEFAULT 0,
    [IdTransportador] int NULL,
    [ValorLiquidoFrete] decimal(18,2) NOT NULL DEFAULT 0,
    [IdAutorizacaoDePagamentoDoFrete] int NULL,
    [TimeStamp] rowversion NOT NULL
)
GO

-- Quality gradings of a product delivery: the item, the producer, the weighing it was taken
-- from (at most one grading per weighing) and the percentages observed.
CREATE TABLE [ClassificacaoDeProduto] (
    [Id] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [Data] datetime NOT NULL,
    [IdItemDeEstoque] int NOT NULL,
    [IdClienteFornecedor] int NULL,
    [IdPesagem] int NULL,
    [PercentagemDeUmidade] decimal(18,4) NOT NULL DEFAULT 0,
    [PercentagemDeImpurezas] decimal(18,4) NOT NULL DEFAULT 0,
    [PercentagemDeAvariados] decimal(18,4) NOT NULL DEFAULT 0,
    [PercentagemDeQuebrados] decimal(18,4) NOT NULL DEFAULT 0,
    [Observacoes] nvarchar(500) NULL,
    [TimeStamp] rowversion NOT NULL
)
GO

-- The partidas of an IRPF entry (LancamentoIRPF): IRPF account, debit or credit, the client or
-- supplier and rural property, and the accounting entry and partida they came from.
CREATE TABLE [PartidaDeLancamentoIRPF] (
    [Id] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [IdLancamentoIRPF] int NOT NULL,
    [IdContaIRPF] int NOT NULL,
    [IdClienteFornecedor] int NULL,
    [IdImovelRural] int NULL,
    [Historico] nvarchar(150) NULL,
    [HistoricoComplementar] nvarchar(150) NULL,
    [IdLancamentoProvisao] int NOT NULL DEFAULT 0,
    [IdPartidaProvisao] int NOT NULL DEFAULT 0,
    [ValorDebito] decimal(18,2) NULL,
    [ValorCredito] decimal(18,2) NULL,
    [TimeStamp] rowversion NOT NULL
)
GO
