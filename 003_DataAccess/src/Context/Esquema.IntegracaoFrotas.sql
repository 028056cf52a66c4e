-- Service orders of the fleet (IIntegracaoFrotasService, ComprasAPIService): an order of a company
-- with its number, dates and situation (SituacaoDeOrdemDeServicoFrotas).
CREATE TABLE [OrdemDeServicoFrotas] (
    [Id] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [IdEmpresa] int NOT NULL,
    [Numero] nvarchar(20) NOT NULL,
    [DataDeAbertura] datetime NOT NULL,
    [DataDeEncerramento] datetime NULL,
    [Descricao] nvarchar(250) NULL,
    [Situacao] nvarchar(50) NULL,
    [TimeStamp] rowversion NOT NULL
)
GO

-- The items of a fleet service order: the task and its proximity.
CREATE TABLE [ItemDeOrdemDeServicoFrotas] (
    [Id] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [IdOrdemDeServico] int NOT NULL,
    [Tarefa] nvarchar(250) NOT NULL,
    [Proximidade] nvarchar(100) NULL,
    [TimeStamp] rowversion NOT NULL
)
GO

-- The time entries of an item of a fleet service order.
CREATE TABLE [ApontamentoDeTempoDeOrdemDeServicoFrotas] (
    [Id] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [IdItemDeOrdemDeServico] int NOT NULL,
    [DataEHoraInicio] datetime NOT NULL,
    [DataEHoraTermino] datetime NULL,
    [TimeStamp] rowversion NOT NULL
)
GO
