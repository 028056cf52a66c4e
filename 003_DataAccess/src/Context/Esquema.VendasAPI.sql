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

-- Whether a state registration numbers its MDF-e and CT-e by itself.
ALTER TABLE [InscricaoEstadual] ADD [IsNumeracaoAutomaticaMDFe] bit NOT NULL DEFAULT 0, [IsNumeracaoAutomaticaCTe] bit NOT NULL DEFAULT 0
GO

-- Transport manifests (MDF-e): the client transmits them; the server records them and what SEFAZ
-- answered (Situacao: Enviado, Rejeitado, Autorizado, Cancelado, Encerrado).
CREATE TABLE [MDFe] (
    [Id] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [IdInscricaoEstadual] int NOT NULL,
    [NumeroDoManifesto] nvarchar(9) NOT NULL,
    [Serie] nvarchar(3) NULL,
    [DataDeEmissao] datetime NOT NULL,
    [Ambiente] nvarchar(20) NOT NULL,
    [UFInicio] nvarchar(2) NULL,
    [UFFim] nvarchar(2) NULL,
    [PlacaDoVeiculo] nvarchar(8) NULL,
    [PesoBrutoDaCarga] decimal(18,4) NOT NULL,
    [ValorDaCarga] decimal(18,2) NOT NULL,
    [Situacao] nvarchar(20) NULL,
    [NumeroRecibo] nvarchar(20) NULL,
    [ChaveDeAcesso] nvarchar(44) NULL,
    [NumeroProtocolo] nvarchar(20) NULL,
    [ArquivoXml] nvarchar(max) NULL,
    [TimeStamp] rowversion NOT NULL
)
GO

CREATE TABLE [CondutorDeMDFe] (
    [Id] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [IdMDFe] int NOT NULL,
    [IdCondutor] int NOT NULL,
    [TimeStamp] rowversion NOT NULL
)
GO

-- Transport bills (CT-e), their NF-e keys and instalments (each with its receivable); IdMDFe is
-- the manifest that carries the bill.
CREATE TABLE [CTe] (
    [Id] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [IdInscricaoEstadual] int NOT NULL,
    [IdAnoAgricola] int NOT NULL,
    [Ambiente] nvarchar(20) NOT NULL,
    [NumeroDoCTe] nvarchar(9) NOT NULL,
    [Serie] nvarchar(3) NULL,
    [DataDeEmissao] datetime NOT NULL,
    [Cfop] int NOT NULL,
    [NaturezaDaOperacao] nvarchar(60) NULL,
    [UFInicio] nvarchar(2) NULL,
    [UFFim] nvarchar(2) NULL,
    [IdRemetente] int NOT NULL,
    [IdDestinatario] int NOT NULL,
    [Tomador] int NOT NULL,
    [ProdutoPredominante] nvarchar(60) NULL,
    [ValorDaCarga] decimal(18,2) NOT NULL,
    [PesoBruto] decimal(18,4) NOT NULL,
    [ValorDaPrestacao] decimal(18,2) NOT NULL,
    [NumeroDaFatura] nvarchar(60) NULL,
    [ValorOriginalDaFatura] decimal(18,2) NOT NULL,
    [ValorDescontoDaFatura] decimal(18,2) NOT NULL,
    [ValorLiquidoDaFatura] decimal(18,2) NOT NULL,
    [Situacao] nvarchar(20) NULL,
    [ChaveDeAcesso] nvarchar(44) NULL,
    [NumeroProtocolo] nvarchar(20) NULL,
    [ArquivoXml] nvarchar(max) NULL,
    [IdMDFe] int NULL,
    [TimeStamp] rowversion NOT NULL
)
GO

CREATE TABLE [DocumentoDeCTe] (
    [Id] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [IdCTe] int NOT NULL,
    [ChaveDeAcesso] nvarchar(44) NOT NULL,
    [TimeStamp] rowversion NOT NULL
)
GO

CREATE TABLE [DuplicataDeCTe] (
    [Id] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [IdCTe] int NOT NULL,
    [NumeroDaParcela] int NOT NULL,
    [DataDeVencimento] datetime NOT NULL,
    [Valor] decimal(18,2) NOT NULL,
    [IdContaAReceber] int NOT NULL,
    [TimeStamp] rowversion NOT NULL
)
GO

-- The accountants responsible for the companies (the NF-e authorises the first to download it).
CREATE TABLE [Contabilista] (
    [Id] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [Nome] nvarchar(150) NOT NULL,
    [Cnpj] nvarchar(14) NULL,
    [Cpf] nvarchar(11) NULL,
    [TimeStamp] rowversion NOT NULL
)
GO

-- Whose grain a sale contract sells: company, client, crop year, product, and whether delivery is
-- authorised.
ALTER TABLE [ContratoDeVendaDeGraos] ADD [IdEmpresa] int NULL, [IdCliente] int NULL, [IdAnoAgricola] int NULL, [IdItemDeEstoque] int NULL, [IsEntregaAutorizada] bit NOT NULL DEFAULT 0
GO

-- When the carrier's freight of a sale was settled (the sales freights list), and the client and
-- date of a sales order.
ALTER TABLE [NotaFiscalDeSaida] ADD [DataDeLiquidacaoDoFrete] datetime NULL
GO

ALTER TABLE [PedidoDeVenda] ADD [IdCliente] int NULL, [DataDoPedido] datetime NULL
GO
