-- Purchase freight: a bill of lading (CT-e) of a company, its carrier, number, issue date and
-- value, the purchase order item it delivers (if any) and when it was settled.
ALTER TABLE [ConhecimentoDeTransporte] ADD [IdEmpresa] int NOT NULL DEFAULT 0, [IdTransportador] int NOT NULL DEFAULT 0, [Numero] nvarchar(20) NULL, [DataDeEmissao] datetime NOT NULL DEFAULT '2000-01-01', [Valor] decimal(18,2) NOT NULL DEFAULT 0, [IdItemDeOrdemDeCompra] int NULL, [Quantidade] decimal(18,4) NOT NULL DEFAULT 0, [DataDeLiquidacao] datetime NULL
GO

-- Purchase order items delivered by bills of lading.
CREATE TABLE [EntregaDeCompra] (
    [Id] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [IdItemDeOrdemDeCompra] int NOT NULL,
    [IdConhecimentoDeTransporte] int NOT NULL,
    [Data] datetime NOT NULL,
    [Quantidade] decimal(18,4) NOT NULL,
    [Valor] decimal(18,2) NOT NULL,
    [TimeStamp] rowversion NOT NULL
)
GO

-- Invoicing of fleet service orders: the client billed, the workshop (supplier) that pays the
-- rebate, the value and the rebate percentage.
ALTER TABLE [OrdemDeServicoFrotas] ADD [IdCliente] int NULL, [IdFornecedor] int NULL, [Valor] decimal(18,2) NOT NULL DEFAULT 0, [PercentualDeRebate] decimal(18,4) NOT NULL DEFAULT 0
GO

-- Changes of situation of the fleet service orders made here, for the fleet system.
CREATE TABLE [EventoDeIntegracaoFrotas] (
    [Id] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [IdOrdemDeServico] int NOT NULL,
    [DataEHora] datetime NOT NULL,
    [IdUsuario] int NOT NULL,
    [Situacao] nvarchar(50) NOT NULL,
    [TimeStamp] rowversion NOT NULL
)
GO
