-- Logins and logouts (AutenticacaoService). Same rules as Esquema.sql: one CREATE TABLE or
-- CREATE VIEW per batch, applied only where the object is missing.

-- Column preferences of a user, per view, handed over at logout (EncerraSessao) and read by
-- the views' readers (ContasAPagarReader).
CREATE TABLE [PreferenciaDeColuna] (
    [Id] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [IdUsuario] int NOT NULL REFERENCES [Usuario] ([Id]),
    [NomeDaView] nvarchar(100) NOT NULL,
    [NomeDaColuna] nvarchar(100) NOT NULL,
    [IsVisivel] bit NOT NULL,
    [TimeStamp] rowversion NOT NULL
)
GO
