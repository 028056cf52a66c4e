-- Integration endpoints (IntegracaoAPIService). Same rules as Esquema.sql: one CREATE TABLE or
-- CREATE VIEW per batch, applied only where the object is missing.

-- Tokens of the integrators: a token gives access to the database that holds it
-- (ValidadorDeTokenDeAutenticacao).
CREATE TABLE [TokenDeAutenticacao] (
    [Id] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [Token] nvarchar(100) NOT NULL UNIQUE,
    [TimeStamp] rowversion NOT NULL
)
GO
