-- Stand-in for the origin database of the DORNEVO fleet system (JMK), an outside SQL Server that
-- can't be had here: only the purchase table that ComprasDORNEVOReader queries. Load it into a
-- database of the SQL Server stand-in and point the DORNEVO parameters (Origem) at it.
-- DataDeInclusao is when the purchase was entered in the fleet system (what a read starts from);
-- Data is the purchase's own date.
CREATE TABLE [Compras] (
    [Id] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [DataDeInclusao] datetime NOT NULL,
    [Data] datetime NOT NULL,
    [Documento] nvarchar(60) NULL,
    [Fornecedor] nvarchar(150) NULL,
    [Categoria] nvarchar(60) NOT NULL,
    [Valor] decimal(18,2) NOT NULL
)
