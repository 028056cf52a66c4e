-- Stock cards (FichaDeEstoqueBO). A card has no table: it is read from MovimentoDeEstoque
-- (Esquema.Estoques.sql). Same rules as Esquema.sql: one CREATE TABLE per batch.

-- Changes of the balance or average cost of a card found by its recalculation, saved in the
-- transaction of the movements that caused them; the ...Anterior columns are the values before.
CREATE TABLE [EventoDeEstoque] (
    [Id] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [Tipo] nvarchar(40) NOT NULL,
    [DataEHora] datetime NOT NULL,
    [IdLocalDeArmazenagem] int NOT NULL,
    [IdItemDeEstoque] int NOT NULL,
    [IdLote] int NULL,
    [DataReferencia] datetime NOT NULL,
    [QuantidadeAnterior] decimal(18,4) NOT NULL,
    [Quantidade] decimal(18,4) NOT NULL,
    [ValorAnterior] decimal(18,4) NOT NULL,
    [Valor] decimal(18,4) NOT NULL,
    [CustoMedioAnterior] decimal(18,4) NOT NULL,
    [CustoMedio] decimal(18,4) NOT NULL,
    [TimeStamp] rowversion NOT NULL
)
GO
