-- Schema of the purchases area (SQL Server): supplier invoices and purchase orders. Same rules as
-- Esquema.sql: batches separated by GO lines, one table each, applied only where it is missing.

-- A supplier's invoice (NF de entrada) as the purchase screen and the integrations save it; the account splits of the discount and of the credit are kept as JSON.
CREATE TABLE [NotaFiscalDeFornecedor] (
    [Id] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [ChaveDeAcesso] nvarchar(max) NULL,
    [CodigoDocumentoFiscalIcms] nvarchar(max) NULL,
    [DataDeEmissao] datetime NOT NULL,
    [DataDeEntrada] datetime NOT NULL,
    [DataDeVencimento] datetime NULL,
    [IdAnoAgricola] int NOT NULL,
    [IdArquivoPdf] int NULL,
    [IdArquivoRSE] int NULL,
    [IdArquivoXml] int NULL,
    [IdEmpresa] int NOT NULL,
    [IdFornecedor] int NOT NULL,
    [IdInscricaoEstadual] int NULL,
    [IdNotaDeDebito] int NULL,
    [IdPesagem] int NULL,
    [IdRemetente] int NULL,
    [IdTipoDeEntrada] int NOT NULL,
    [IdUnidadeDeNegocio] int NULL,
    [IdNotaMae] int NULL,
    [ModalidadeFrete] int NULL,
    [NaturezaDaOperacao] nvarchar(max) NULL,
    [NumeroNotaFiscal] int NOT NULL,
    [Observacao] nvarchar(max) NULL,
    [InformacoesComplementares] nvarchar(max) NULL,
    [SerieNotaFiscal] nvarchar(max) NULL,
    [SiglaDoEstadoDeOrigem] nvarchar(max) NULL,
    [SiglaDoEstadoDeDestino] nvarchar(max) NULL,
    [SituacaoDeCompraSemOrdem] int NULL,
    [Tag1] nvarchar(max) NULL,
    [TipoDeOperacao] int NOT NULL,
    [ValorDoDesconto] decimal(18,4) NOT NULL,
    [ValorImpostosARecuperar] decimal(18,4) NOT NULL,
    [ValorLiquido] decimal(18,4) NOT NULL,
    [ValorTotalDasRetencoesPersistidas] decimal(18,4) NOT NULL,
    [ValorTotalDosProdutos] decimal(18,4) NOT NULL,
    [ClassificacaoContabilDoDesconto] nvarchar(max) NULL,
    [ClassificacaoContabilDoCredito] nvarchar(max) NULL,
    [PercentagemTotalDasRetencoes] decimal(18,4) NOT NULL,
    [ValorDaBaseDeCalculoDasRetencoes] decimal(18,4) NOT NULL,
    [ValorTotalDasRetencoes] decimal(18,4) NOT NULL,
    [TimeStamp] rowversion NOT NULL
)
GO

-- An item of a supplier's invoice: product, purchase order item it delivers, values and taxes; its account split is kept as JSON.
CREATE TABLE [ItemDeNotaFiscalDeFornecedor] (
    [Id] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [IdNota] int NOT NULL,
    [IdItem] int NULL,
    [IdUnidade] int NULL,
    [IdCliente] int NULL,
    [IdLocalDeArmazenagem] int NULL,
    [IdLocalDeArmazenagemDeOrigem] int NULL,
    [IdOrdemDeCompra] int NULL,
    [IdItemDeOrdemDeCompra] int NULL,
    [IdMoedaDaOrdemDeCompra] int NULL,
    [IdUnidadeDeMedidaDaOrdemDeCompra] int NULL,
    [CfopEntrada] nvarchar(max) NULL,
    [CfopSaida] nvarchar(max) NULL,
    [CodigoDoProduto] nvarchar(max) NULL,
    [DataDaNotaFiscal] datetime NULL,
    [Destino] nvarchar(max) NULL,
    [Especificacoes] nvarchar(max) NULL,
    [GeraCreditoIcms] bit NOT NULL,
    [GeraCreditoIcmsSt] bit NOT NULL,
    [GeraCreditoIpi] bit NOT NULL,
    [NumeroDoPedido] nvarchar(max) NULL,
    [NumeroESerieDaNotaFiscal] nvarchar(max) NULL,
    [Quantidade] decimal(18,4) NOT NULL,
    [QuantidadeDescontos] decimal(18,4) NOT NULL,
    [QuantidadeLiquida] decimal(18,4) NOT NULL,
    [Valor] decimal(18,4) NOT NULL,
    [ValorAcrescimosEDescontos] decimal(18,4) NOT NULL,
    [ValorDesconto] decimal(18,4) NOT NULL,
    [ValorFinalLiquido] decimal(18,4) NOT NULL,
    [ValorFrete] decimal(18,4) NOT NULL,
    [ValorIcms] decimal(18,4) NOT NULL,
    [ValorIcmsSt] decimal(18,4) NOT NULL,
    [ValorIpi] decimal(18,4) NOT NULL,
    [ValorLiquido] decimal(18,4) NOT NULL,
    [ValorLiquidoEmMoedaEstrangeira] decimal(18,4) NULL,
    [ValorNaoReembolsavel] decimal(18,4) NOT NULL,
    [ValorOutrasDespesas] decimal(18,4) NOT NULL,
    [ValorRateioFrete] decimal(18,4) NOT NULL,
    [ValorSeguro] decimal(18,4) NOT NULL,
    [ValorUnitario] decimal(18,4) NOT NULL,
    [ValorUnitarioMedioDaOrdemDeCompra] decimal(18,4) NOT NULL,
    [ValorPis] decimal(18,4) NOT NULL,
    [ValorPisSt] decimal(18,4) NOT NULL,
    [ValorCofins] decimal(18,4) NOT NULL,
    [ValorCofinsSt] decimal(18,4) NOT NULL,
    [CstIcmsOrigem] nvarchar(max) NULL,
    [CstIcmsDestino] nvarchar(max) NULL,
    [CstPis] nvarchar(max) NULL,
    [CstCofins] nvarchar(max) NULL,
    [ValorBcIcms] decimal(18,4) NOT NULL,
    [ValorBcIcmsSt] decimal(18,4) NOT NULL,
    [ValorBcPis] decimal(18,4) NOT NULL,
    [ValorBcPisSt] decimal(18,4) NOT NULL,
    [ValorBcCofins] decimal(18,4) NOT NULL,
    [ValorBcCofinsSt] decimal(18,4) NOT NULL,
    [AliquotaIcms] decimal(18,4) NOT NULL,
    [AliquotaIcmsSt] decimal(18,4) NOT NULL,
    [AliquotaPis] decimal(18,4) NOT NULL,
    [AliquotaPisSt] decimal(18,4) NOT NULL,
    [AliquotaCofins] decimal(18,4) NOT NULL,
    [AliquotaCofinsSt] decimal(18,4) NOT NULL,
    [IdClassificaoDeProduto] int NULL,
    [IdItemDeImobilizado] int NULL,
    [IdLote] int NULL,
    [CodigoDeFrota] nvarchar(max) NULL,
    [DescricaoDeItemDeImobilizado] nvarchar(max) NULL,
    [Especialidade] nvarchar(max) NULL,
    [LeituraHorimetro] decimal(18,4) NOT NULL,
    [ClassificacaoContabil] nvarchar(max) NULL,
    [MesDeReferencia] int NULL,
    [AnoDeReferencia] int NULL,
    [TimeStamp] rowversion NOT NULL
)
GO

-- A tax withheld on a supplier's invoice, by name.
CREATE TABLE [RetencaoDeNotaFiscalDeFornecedor] (
    [Id] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [IdNota] int NOT NULL,
    [NomeDoImposto] nvarchar(max) NULL,
    [Percentagem] decimal(18,4) NOT NULL,
    [Valor] decimal(18,4) NOT NULL,
    [TimeStamp] rowversion NOT NULL
)
GO

-- A note a supplier's invoice refers to: another supplier's note or one of our outgoing notes.
CREATE TABLE [NotaReferenciadaDeNotaFiscalDeFornecedor] (
    [Id] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [IdNota] int NOT NULL,
    [IdNotaDeFornecedorReferenciada] int NULL,
    [IdNotaDeSaidaReferenciada] int NULL,
    [TimeStamp] rowversion NOT NULL
)
GO

-- A purchase order: company, supplier, date, kind, situation (Enumeradores.OrdemDeCompraSituacao), currency and who approved it.
CREATE TABLE [OrdemDeCompra] (
    [Id] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [Uid] nvarchar(max) NULL,
    [IdEmpresa] int NOT NULL,
    [IdFornecedor] int NOT NULL,
    [Data] datetime NOT NULL,
    [TipoDeOrdem] nvarchar(max) NULL,
    [Situacao] int NOT NULL,
    [IdMoeda] int NULL,
    [Observacoes] nvarchar(max) NULL,
    [IdUsuarioAprovador] int NULL,
    [DataDaAprovacao] datetime NULL,
    [TimeStamp] rowversion NOT NULL
)
GO

-- An item of a purchase order: product, unit, quantity and unit value.
CREATE TABLE [ItemDeOrdemDeCompra] (
    [Id] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [IdOrdem] int NOT NULL,
    [IdItem] int NULL,
    [Descricao] nvarchar(max) NULL,
    [IdUnidadeDeMedida] int NULL,
    [Quantidade] decimal(18,4) NOT NULL,
    [ValorUnitario] decimal(18,4) NOT NULL,
    [TimeStamp] rowversion NOT NULL
)
GO
-- What a supplier's invoice was integrated into: a payable ("CONTA A PAGAR") or the write-off of a supplier advance ("BAIXA DE ADIANTAMENTO"), with the value.
CREATE TABLE [IntegracaoDeNotaFiscalDeFornecedor] (
    [Id] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [IdNotaFiscal] int NOT NULL,
    [IdObjeto] int NOT NULL,
    [TipoDeIntegracao] nvarchar(max) NULL,
    [Valor] decimal(18,4) NOT NULL,
    [TimeStamp] rowversion NOT NULL
)
GO
-- A purchase requisition of a company: who asked, priority, its situation in the approval workflow and whether its purchase is closed.
CREATE TABLE [RequisicaoDeCompra] (
    [Id] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [Uid] nvarchar(max) NULL,
    [IdEmpresa] int NOT NULL,
    [Data] datetime NOT NULL,
    [IdUsuario] int NULL,
    [Prioridade] nvarchar(max) NULL,
    [Observacoes] nvarchar(max) NULL,
    [Situacao] nvarchar(max) NULL,
    [IsCompraEncerrada] bit NOT NULL,
    [TimeStamp] rowversion NOT NULL
)
GO

-- An item of a purchase requisition: stock item (or a free description), unit and quantity.
CREATE TABLE [ItemDeRequisicaoDeCompra] (
    [Id] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [IdRequisicaoDeCompra] int NOT NULL,
    [IdItemDeEstoque] int NULL,
    [Descricao] nvarchar(max) NULL,
    [IdUnidadeDeMedida] int NULL,
    [Quantidade] decimal(18,4) NOT NULL,
    [TimeStamp] rowversion NOT NULL
)
GO

-- A version of a purchase requisition, numbered from 1 at each save: the requisition as saved, as JSON.
CREATE TABLE [VersaoDeRequisicaoDeCompra] (
    [Id] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [IdRequisicao] int NOT NULL,
    [NumeroDaVersao] int NOT NULL,
    [DataEHora] datetime NOT NULL,
    [Dados] nvarchar(max) NULL,
    [TimeStamp] rowversion NOT NULL
)
GO

-- The last version number of each purchase requisition.
CREATE VIEW [view_ultimaVersaoDeRequisicaoDeCompra] AS
SELECT [IdRequisicao], MAX([NumeroDaVersao]) AS [NumeroDaVersao]
FROM [VersaoDeRequisicaoDeCompra]
GROUP BY [IdRequisicao]
GO
-- The summary of an NF-e issued against one of our companies, kept from the SEFAZ document distribution (or from its XML): issuer, value, situation, the recipient's manifestation and, once read, the whole XML.
CREATE TABLE [ResumoNFe] (
    [Id] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [Uid] nvarchar(max) NULL,
    [Nsu] nvarchar(max) NULL,
    [ChaveDeAcesso] nvarchar(max) NULL,
    [Cnpj] nvarchar(max) NULL,
    [Cpf] nvarchar(max) NULL,
    [RazaoSocial] nvarchar(max) NULL,
    [InscricaoEstadual] nvarchar(max) NULL,
    [DataDeEmissao] datetime NOT NULL,
    [TipoDeOperacao] int NOT NULL,
    [Valor] decimal(18,4) NOT NULL,
    [DigestValue] nvarchar(max) NULL,
    [DataDoRecebimento] datetime NULL,
    [SituacaoNFe] int NOT NULL,
    [CodigoManifestacao] int NOT NULL,
    [CnpjCpfDestinatario] nvarchar(max) NULL,
    [ArquivoXml] nvarchar(max) NULL,
    [NumeroNotaFiscal] nvarchar(max) NULL,
    [SerieNotaFiscal] nvarchar(max) NULL,
    [InscricaoEstadualDestinatario] nvarchar(max) NULL,
    [NaturezaDaOperacao] nvarchar(max) NULL,
    [TimeStamp] rowversion NOT NULL
)
GO
-- A quotation map: what a company asks of several suppliers, with the price each one quotes for each item.
CREATE TABLE [MapaDeCotacoes] (
    [Id] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [IdEmpresa] int NOT NULL,
    [Data] datetime NOT NULL,
    [Descricao] nvarchar(max) NULL,
    [TimeStamp] rowversion NOT NULL
)
GO

-- An item of a quotation map, from a purchase requisition item or typed in.
CREATE TABLE [ItemDeMapaDeCotacoes] (
    [Id] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [IdMapa] int NOT NULL,
    [IdItemDeRequisicao] int NULL,
    [IdItemDeEstoque] int NULL,
    [Descricao] nvarchar(max) NULL,
    [IdUnidadeDeMedida] int NULL,
    [Quantidade] decimal(18,4) NOT NULL,
    [TimeStamp] rowversion NOT NULL
)
GO

-- The unit price a supplier of the map quotes for an item.
CREATE TABLE [CotacaoDeItemDeMapa] (
    [Id] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [IdItemDoMapa] int NOT NULL,
    [IdFornecedor] int NOT NULL,
    [ValorUnitario] decimal(18,4) NOT NULL,
    [TimeStamp] rowversion NOT NULL
)
GO

-- A purchase requisition item a purchase order item comes from, with the quantity requested.
CREATE TABLE [ItemDeOrdemDeCompraOrigem] (
    [Id] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [IdItemDeOrdem] int NOT NULL,
    [IdItemDeRequisicao] int NOT NULL,
    [Quantidade] decimal(18,4) NOT NULL,
    [TimeStamp] rowversion NOT NULL
)
GO
-- Where a user receives the approval requests of purchases.
ALTER TABLE [Usuario] ADD [Email] nvarchar(250) NULL
GO
-- A folder of the document manager.
CREATE TABLE [Pasta] (
    [Id] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [Nome] nvarchar(max) NULL,
    [TimeStamp] rowversion NOT NULL
)
GO

-- Whether a user may open a folder of the document manager.
CREATE TABLE [PermissaoDePasta] (
    [Id] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [IdPasta] int NOT NULL,
    [IdUsuario] int NOT NULL,
    [Autorizado] bit NOT NULL,
    [TimeStamp] rowversion NOT NULL
)
GO

-- What an integrator sends with an order (IntegracaoAPIService.SalvaOrdemDeCompra): title, crop year, state
-- registration, quotation map, crop, investment centre, payment terms and form, delivery term, order number, the
-- exchange it was priced at and its delivery, billing and invoicing addresses (as JSON).
ALTER TABLE [OrdemDeCompra] ADD [Titulo] nvarchar(80) NULL, [IdAnoAgricola] int NULL, [IdInscricaoEstadual] int NULL, [IdMapa] int NULL,
    [IdCultura] int NULL, [IdCentroDeInvestimento] int NULL, [CondicaoDePagamento] nvarchar(max) NULL, [FormaDePagamento] nvarchar(60) NULL,
    [PrazoDeEntrega] nvarchar(150) NULL, [NumeroDoPedido] nvarchar(50) NULL, [DataDoCambio] datetime NULL, [TaxaDeCambio] decimal(18,6) NULL,
    [EnderecoDeEntrega] nvarchar(max) NULL, [EnderecoDeCobranca] nvarchar(max) NULL, [EnderecoDeFaturamento] nvarchar(max) NULL
GO

-- An order item's destination, crop, farm operation and fixed-asset item, its discount and its share of the order's discount.
ALTER TABLE [ItemDeOrdemDeCompra] ADD [Destino] nvarchar(60) NULL, [IdCultura] int NULL, [IdOperacaoAgricola] int NULL, [IdItemDeImobilizado] int NULL,
    [ValorDoDesconto] decimal(18,4) NOT NULL DEFAULT 0, [ValorRateioDesconto] decimal(18,4) NOT NULL DEFAULT 0
GO

-- The instalments of a purchase order (values in the order's currency); its payable forecasts are made from them.
CREATE TABLE [ParcelaDeOrdemDeCompra] (
    [Id] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [IdOrdem] int NOT NULL,
    [NumeroParcela] int NOT NULL,
    [DataVencimento] datetime NOT NULL,
    [MesDeReferencia] nvarchar(6) NULL,
    [Valor] decimal(18,2) NOT NULL,
    [TimeStamp] rowversion NOT NULL
)
GO
