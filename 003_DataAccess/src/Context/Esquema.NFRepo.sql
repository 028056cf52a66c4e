-- The address a client or supplier is known by on a note (recipient or delivery place); one row per client.
CREATE TABLE [EnderecoDeClienteFornecedor] (
    [Id] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [IdClienteFornecedor] int NOT NULL REFERENCES [ClienteFornecedor] ([Id]),
    [InscricaoEstadual] nvarchar(20) NULL,
    [Logradouro] nvarchar(150) NULL,
    [Numero] nvarchar(20) NULL,
    [Complemento] nvarchar(100) NULL,
    [Bairro] nvarchar(100) NULL,
    [Cep] nvarchar(8) NULL,
    [IdMunicipio] int NULL,
    [IdPais] int NULL,
    [Telefone] nvarchar(20) NULL,
    [EmailNFe] nvarchar(150) NULL,
    [TimeStamp] rowversion NOT NULL
)
GO
