-- Tables several areas share.

-- Billing queue: what a document of another area (Origem, IdOrigem) charges a customer, the
-- accounts it is posted to, its situation and the invoice or receipt item that billed it.
CREATE TABLE [Faturavel] (
    [Id] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [Data] datetime NOT NULL,
    [IdEmpresa] int NOT NULL,
    [IdCliente] int NOT NULL,
    [IdUnidadeDeNegocio] int NULL,
    [IdAnoAgricola] int NULL,
    [Safra] nvarchar(20) NULL,
    [Origem] nvarchar(50) NOT NULL,
    [IdOrigem] int NOT NULL,
    [Descricao] nvarchar(250) NULL,
    [Valor] decimal(18,2) NOT NULL,
    [IdContaDebito] int NOT NULL,
    [IdContaCredito] int NOT NULL,
    [Situacao] nvarchar(50) NOT NULL,
    [IdItemDeNotaFiscal] int NULL,
    [IdItemDeRecibo] int NULL,
    [TimeStamp] rowversion NOT NULL
)
GO
