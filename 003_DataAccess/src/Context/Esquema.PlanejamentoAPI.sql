-- Agricultural planning as the PlanejamentoAgricolaAPIService uses it: crop phases, budget
-- versions, input prices and the variable-cost sheet. Same rules as Esquema.sql: one object per
-- batch, run only when the object is missing. This script runs before
-- Esquema.PlanejamentoAgricola.sql (name order), so it names no table of that script.

-- Phases of a crop's cycle, in the order of Sequencia.
CREATE TABLE [FaseDeCultura] (
    [Id] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [IdCultura] int NOT NULL,
    [Sequencia] int NOT NULL,
    [Nome] nvarchar(100) NOT NULL,
    [TimeStamp] rowversion NOT NULL
)
GO

-- Versions of the agricultural budget, one agricultural year and season each.
CREATE TABLE [VersaoDeOrcamentoAgricola] (
    [Id] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [IdAnoAgricola] int NOT NULL,
    [Safra] nvarchar(20) NOT NULL,
    [TimeStamp] rowversion NOT NULL
)
GO

-- Unit prices of inputs (stock items) per agricultural year and season, for the budget.
CREATE TABLE [PrecoDeInsumo] (
    [Id] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [IdItemDeEstoque] int NOT NULL,
    [IdAnoAgricola] int NOT NULL,
    [Safra] nvarchar(20) NOT NULL,
    [PrecoUnitario] decimal(18,4) NOT NULL,
    [TimeStamp] rowversion NOT NULL
)
GO

-- Cells of the variable-cost sheet: per budget version, field (lavoura), accounting account and
-- input, the use coefficient and the cost. A row without an input only records the area entered.
CREATE TABLE [CustoVariavelDeLavoura] (
    [Id] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [IdVersao] int NOT NULL REFERENCES [VersaoDeOrcamentoAgricola] ([Id]),
    [IdLavoura] int NOT NULL,
    [IdContaContabil] int NOT NULL,
    [IdItemDeEstoque] int NULL,
    [IdServico] int NULL,
    [CoeficienteDeUso] decimal(18,6) NOT NULL,
    [NumeroDeAplicacoes] int NOT NULL,
    [PrecoDeCompra] decimal(18,4) NOT NULL,
    [CustoPorUnidadeDeArea] decimal(18,4) NOT NULL,
    [CustoVariavelTotal] decimal(18,4) NOT NULL,
    [AreaInformada] decimal(18,4) NULL,
    [TimeStamp] rowversion NOT NULL
)
GO
