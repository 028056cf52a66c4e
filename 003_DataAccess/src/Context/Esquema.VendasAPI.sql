-- What the NF-e (NFeService) reads of tables other areas create: the issuing registration's
-- environment, operating mode, contingency start and address; the
-- company's tax regime (CRT), phone and logo; the client's municipal registration (the foreign
-- client's id); a fuel's ad rem ICMS rate; the NFS-e authority of a municipality (DANFSe).
ALTER TABLE [InscricaoEstadual] ADD [AmbienteNFe] nvarchar(20) NULL, [ModoNFe] nvarchar(20) NULL, [DataEHoraContingencia] datetime NULL, [Logradouro] nvarchar(150) NULL, [NumeroDoEndereco] nvarchar(20) NULL, [Complemento] nvarchar(100) NULL, [Bairro] nvarchar(100) NULL, [Cep] nvarchar(8) NULL, [IdMunicipio] int NULL
GO

ALTER TABLE [Municipio] ADD [DescricaoNFSe] nvarchar(100) NULL
GO

ALTER TABLE [Empresa] ADD [CodigoRegimeTributario] int NOT NULL DEFAULT 0, [Telefone] nvarchar(20) NULL, [Logotipo] varbinary(max) NULL
GO

ALTER TABLE [EnderecoDeClienteFornecedor] ADD [InscricaoMunicipal] nvarchar(20) NULL
GO

ALTER TABLE [ItemDeEstoque] ADD [AliquotaIcmsAdRem] decimal(18,4) NULL
GO
