-- Faturas: the invoices that group the documents they bill (ItemDeFatura, in Esquema.Vendas.sql).

CREATE TABLE [Fatura] (
    [Id] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [IdEmpresa] int NOT NULL,
    [IdCliente] int NOT NULL,
    [IdAnoAgricola] int NOT NULL,
    [TipoDeFatura] nvarchar(20) NULL,
    [DataDeEmissao] datetime NOT NULL,
    [ValorTotalBruto] decimal(18,2) NOT NULL,
    [ValorTotalDosDescontos] decimal(18,2) NOT NULL,
    [ValorTotalLiquido] decimal(18,2) NOT NULL,
    [TimeStamp] rowversion NOT NULL
)
GO

-- Taxes posted on sales, per company, with their expense and provision accounts.
CREATE TABLE [Imposto] (
    [Id] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [IdEmpresa] int NOT NULL,
    [Nome] nvarchar(20) NULL,
    [IdContaDebito] int NOT NULL,
    [IdContaProvisao] int NOT NULL,
    [TimeStamp] rowversion NOT NULL
)
GO

-- What the outgoing notes read of tables other areas create: the Kg factor of a unit of
-- measure, the CMV and crops-in-formation accounts of a crop, and whether a state
-- registration numbers its NF-e by itself.
ALTER TABLE [UnidadeDeMedida] ADD [FatorDeConversaoParaKg] decimal(18,6) NULL
GO

ALTER TABLE [Cultura] ADD [IdContaCmv] int NULL, [IdContaCulturasEmFormacao] int NULL
GO

ALTER TABLE [InscricaoEstadual] ADD [IsNumeracaoAutomatica] bit NOT NULL DEFAULT 0
GO

-- Receipts of receivables (ContaAReceber); a receivable with receipts is not deleted.
CREATE TABLE [RecebimentoDeTitulo] (
    [Id] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [IdContaAReceber] int NOT NULL,
    [DataRecebimento] datetime NOT NULL,
    [IdContaCorrente] int NULL,
    [NumeroDoCheque] nvarchar(20) NULL,
    [IdMovimentacaoFinanceira] int NULL,
    [ValorPrincipal] decimal(18,2) NOT NULL,
    [ValorDosJuros] decimal(18,2) NOT NULL,
    [ValorDaMulta] decimal(18,2) NOT NULL,
    [ValorDeOutrosAcrescimos] decimal(18,2) NOT NULL,
    [ValorDaVariacaoCambial] decimal(18,2) NOT NULL,
    [ValorDosDescontos] decimal(18,2) NOT NULL,
    [ValorRecebido] decimal(18,2) NOT NULL,
    [CoeficienteDeRetencao] decimal(18,6) NOT NULL,
    [TimeStamp] rowversion NOT NULL
)
GO

-- Retentions of a fatura, posted to their accounts; a receipt of the fatura's receivables
-- takes its share of them.
CREATE TABLE [RetencaoEmFatura] (
    [Id] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [IdFatura] int NOT NULL,
    [IdContaContabil] int NOT NULL,
    [NomeDoDesconto] nvarchar(60) NULL,
    [ValorDaRetencao] decimal(18,2) NOT NULL,
    [TimeStamp] rowversion NOT NULL
)
GO

-- Accounts of the income-tax (IRPF) book (ContaContabil.IdContaIRPF).
CREATE TABLE [ContaIRPF] (
    [Id] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [Nome] nvarchar(100) NULL,
    [TimeStamp] rowversion NOT NULL
)
GO

-- The negotiated quantity (Kg) and gross value of a grain sale contract, and its instalments.
ALTER TABLE [ContratoDeVendaDeGraos] ADD [VolumeNegociado] decimal(18,4) NOT NULL DEFAULT 0, [ValorTotalBruto] decimal(18,2) NOT NULL DEFAULT 0
GO

CREATE TABLE [ParcelaDeContratoDeVendaDeGraos] (
    [Id] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [IdContrato] int NOT NULL,
    [Data] datetime NOT NULL,
    [Quantidade] decimal(18,4) NOT NULL,
    [TimeStamp] rowversion NOT NULL
)
GO

-- The value a client confirmed for a delivered item (null when only the quantity was confirmed).
ALTER TABLE [ItemDeConfirmacaoDeEntrega] ADD [ValorTotal] decimal(18,2) NULL
GO

-- Debit notes, billed by faturas of services.
CREATE TABLE [NotaDeDebito] (
    [Id] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [IdEmpresa] int NOT NULL,
    [IdCliente] int NOT NULL,
    [DataDeEmissao] datetime NOT NULL,
    [ValorTotal] decimal(18,2) NOT NULL,
    [TimeStamp] rowversion NOT NULL
)
GO
