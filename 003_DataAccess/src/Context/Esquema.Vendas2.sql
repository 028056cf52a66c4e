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
