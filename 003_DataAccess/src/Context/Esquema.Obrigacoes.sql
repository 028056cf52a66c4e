-- The agenda of obligations (tax filings and the like) and the notices given of them
-- (NotificacoesDeObrigacoesService). Same rules as Esquema.sql: one CREATE TABLE per batch.

-- An obligation due on DataDeVencimento, in one of the SituacaoDeObrigacao states, assigned to a
-- user, who is notified from DiasDeAntecedencia days before it falls due.
CREATE TABLE [AgendaDeObrigacao] (
    [Id] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [Descricao] nvarchar(250) NOT NULL,
    [DataDeVencimento] datetime NOT NULL,
    [Situacao] nvarchar(20) NOT NULL,
    [IdUsuarioResponsavel] int NOT NULL,
    [DiasDeAntecedencia] int NOT NULL,
    [TimeStamp] rowversion NOT NULL
)
GO

-- Each notice given of an obligation: to whom and when.
CREATE TABLE [HistoricoDeNotificacaoDeObrigacao] (
    [Id] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [IdAgendaDeObrigacao] int NOT NULL,
    [DataEHora] datetime NOT NULL,
    [IdUsuario] int NOT NULL,
    [Mensagem] nvarchar(max) NULL,
    [TimeStamp] rowversion NOT NULL
)
GO
