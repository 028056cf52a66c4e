-- Sales (NF-e de saída, services, taxation). Same rules as Esquema.sql: one CREATE TABLE or
-- CREATE VIEW per batch, applied only where the object is missing.

-- IBS/CBS tax situation codes (CST); the flags say which groups of the document the code calls for.
CREATE TABLE [SituacaoTributaria] (
    [Id] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [Cst] nvarchar(3) NOT NULL,
    [Descricao] nvarchar(250) NULL,
    [IsIBSCBS] smallint NOT NULL,
    [IsIBSCBSMono] smallint NOT NULL,
    [IsRed] smallint NOT NULL,
    [IsDif] smallint NOT NULL,
    [IsTransfCred] smallint NOT NULL,
    [IsCredPresIBSZFM] smallint NOT NULL,
    [IsAjusteCompet] smallint NOT NULL,
    [TimeStamp] rowversion NOT NULL
)
GO

-- IBS/CBS tax classes (cClassTrib) under a situation code.
CREATE TABLE [ClasseTributaria] (
    [Id] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [IdCST] int NOT NULL,
    [Codigo] nvarchar(6) NOT NULL,
    [Nome] nvarchar(250) NULL,
    [Descricao] nvarchar(max) NULL,
    [Tipo] nvarchar(50) NULL,
    [PRedIBS] decimal(18,4) NULL,
    [PRedCBS] decimal(18,4) NULL,
    [IndRedutorBC] nvarchar(1) NULL,
    [IsgTribRegular] smallint NOT NULL,
    [IsgCredPresOper] smallint NOT NULL,
    [IsgMonoPadrao] smallint NOT NULL,
    [IsgMonoReten] smallint NOT NULL,
    [IsgMonoRet] smallint NOT NULL,
    [IsgMonoDif] smallint NOT NULL,
    [IsgEstornoCred] smallint NOT NULL,
    [CreditoPara] nvarchar(100) NULL,
    [InicioVigencia] datetime NULL,
    [FimVigencia] datetime NULL,
    [DataAtualizacao] datetime NULL,
    [IsNFeABI] smallint NOT NULL,
    [IsNFe] smallint NOT NULL,
    [IsNFCe] smallint NOT NULL,
    [IsCTe] smallint NOT NULL,
    [IsCTeOS] smallint NOT NULL,
    [IsBPe] smallint NOT NULL,
    [IsBPeTA] smallint NOT NULL,
    [IsBPeTM] smallint NOT NULL,
    [IsNF3e] smallint NOT NULL,
    [IsNFSe] smallint NOT NULL,
    [IsNFSeVia] smallint NOT NULL,
    [IsNFCom] smallint NOT NULL,
    [IsNFAg] smallint NOT NULL,
    [IsNFGas] smallint NOT NULL,
    [IsDERE] smallint NOT NULL,
    [TimeStamp] rowversion NOT NULL
)
GO

-- Services of the national service nomenclature (NBS).
CREATE TABLE [ServicoNBS] (
    [Id] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [Codigo] nvarchar(20) NOT NULL,
    [Nome] nvarchar(500) NULL,
    [IndOp] nvarchar(6) NULL,
    [IdSituacaoTributaria] int NULL,
    [IdClasseTributaria] int NULL,
    [IdServicoISS] int NULL,
    [TimeStamp] rowversion NOT NULL
)
GO

-- NBS service code to ISS service code.
CREATE TABLE [RelacaoServicoNbsServicoIss] (
    [Id] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [IdServicoNbs] int NOT NULL,
    [IdServicoIss] int NOT NULL,
    [TimeStamp] rowversion NOT NULL
)
GO

-- Services of the ISS list (LC 116).
CREATE TABLE [ServicoISS] (
    [Id] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [Codigo] nvarchar(20) NULL,
    [CodigoCnae] nvarchar(20) NULL,
    [CodigoMunicipal] nvarchar(20) NULL,
    [Descricao] nvarchar(500) NULL,
    [TimeStamp] rowversion NOT NULL
)
GO

-- IBS/CBS group of a document or item, keyed by Origem ("Item de NFe", "NFSe", "CTe"...) and IdOrigem.
CREATE TABLE [IbsCbs] (
    [Id] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [Origem] nvarchar(50) NULL,
    [IdOrigem] int NOT NULL,
    [IdCST] int NULL,
    [IdCClassTrib] int NULL,
    [VBC] decimal(18,4) NULL,
    [PIBSUF] decimal(18,4) NULL,
    [PDifIBSUF] decimal(18,4) NULL,
    [VDifIBSUF] decimal(18,4) NULL,
    [VDevTribIBSUF] decimal(18,4) NULL,
    [PRedAliqIBSUF] decimal(18,4) NULL,
    [PAliqEfetIBSUF] decimal(18,4) NULL,
    [VIBSUF] decimal(18,4) NULL,
    [PIBSMun] decimal(18,4) NULL,
    [PDifIBSMun] decimal(18,4) NULL,
    [VDifIBSMun] decimal(18,4) NULL,
    [VDevTribIBSMun] decimal(18,4) NULL,
    [PRedAliqIBSMun] decimal(18,4) NULL,
    [PAliqEfetIBSMun] decimal(18,4) NULL,
    [VIBSMun] decimal(18,4) NULL,
    [VIBS] decimal(18,4) NULL,
    [PCBS] decimal(18,4) NULL,
    [PDifCBS] decimal(18,4) NULL,
    [VDifCBS] decimal(18,4) NULL,
    [VDevTribCBS] decimal(18,4) NULL,
    [PRedAliqCBS] decimal(18,4) NULL,
    [PAliqEfetCBS] decimal(18,4) NULL,
    [VCBS] decimal(18,4) NULL,
    [VBCCredPres] decimal(18,4) NULL,
    [CCredPres] nvarchar(10) NULL,
    [PCredPresIBS] decimal(18,4) NULL,
    [VCredPresIBS] decimal(18,4) NULL,
    [VCredPresCondSusIBS] decimal(18,4) NULL,
    [PCredPresCBS] decimal(18,4) NULL,
    [VCredPresCBS] decimal(18,4) NULL,
    [VCredPresCondSusCBS] decimal(18,4) NULL,
    [QBcMonofasia] decimal(18,4) NULL,
    [AliquotaAdRemIbs] decimal(18,4) NULL,
    [AliquotaAdRemCbs] decimal(18,4) NULL,
    [ValorIbsMonofasico] decimal(18,4) NULL,
    [ValorCbsMonofasica] decimal(18,4) NULL,
    [QBcMonofasiaRetencao] decimal(18,4) NULL,
    [AliquotaAdRemIbsRetencao] decimal(18,4) NULL,
    [ValorIbsMonofasicoRetencao] decimal(18,4) NULL,
    [AliquotaAdRemCbsRetencao] decimal(18,4) NULL,
    [ValorCbsMonofasicaRetencao] decimal(18,4) NULL,
    [QBcMonofasiaRetida] decimal(18,4) NULL,
    [AliquotaAdRemIbsRetida] decimal(18,4) NULL,
    [ValorIbsMonofasicoRetido] decimal(18,4) NULL,
    [AliquotaAdRemCbsRetida] decimal(18,4) NULL,
    [ValorCbsMonofasicaRetida] decimal(18,4) NULL,
    [PercDiferimentoIbsMonofasia] decimal(18,4) NULL,
    [ValorIbsMonofasicoDiferido] decimal(18,4) NULL,
    [PercDiferimentoCbsMonofasia] decimal(18,4) NULL,
    [ValorCbsMonofasicaDiferida] decimal(18,4) NULL,
    [ValorTotalIbsMonofasicoItem] decimal(18,4) NULL,
    [ValorTotalCbsMonofasicaItem] decimal(18,4) NULL,
    [VIBSTransfCred] decimal(18,4) NULL,
    [VCBSTransfCred] decimal(18,4) NULL,
    [CompetApurCredPresIBSZFM] nvarchar(10) NULL,
    [TpCredPresIBSZFM] nvarchar(10) NULL,
    [VCredPresIBSZFM] decimal(18,4) NULL,
    [IdCSTReg] int NULL,
    [IdCClassTribReg] int NULL,
    [PAliqEfetRegIBSUF] decimal(18,4) NULL,
    [VTribRegIBSUF] decimal(18,4) NULL,
    [PAliqEfetRegIBSMun] decimal(18,4) NULL,
    [VTribRegIBSMun] decimal(18,4) NULL,
    [PAliqEfetRegCBS] decimal(18,4) NULL,
    [VTribRegCBS] decimal(18,4) NULL,
    [TimeStamp] rowversion NOT NULL
)
GO

-- Operation natures of outgoing invoices, with their withholdings, accounting rules and IBS/CBS parameters.
CREATE TABLE [NaturezaDeOperacao] (
    [Id] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [Nome] nvarchar(100) NULL,
    [Descricao] nvarchar(250) NULL,
    [IdTipo] int NOT NULL,
    [IsAtiva] bit NOT NULL,
    [IsContabilizavel] bit NOT NULL,
    [IsContratoDeVendaObrigatorio] bit NOT NULL,
    [IsDevolucao] bit NOT NULL,
    [IsHabilitadoParaNFe] bit NOT NULL,
    [IsMovimentacaoDeMercadorias] bit NOT NULL,
    [IsMovimentacaoDeEstoque] bit NOT NULL,
    [IsGerarContasAReceber] bit NOT NULL,
    [Cfop] nvarchar(4) NULL,
    [CEnqIpi] nvarchar(3) NULL,
    [CstIcms] nvarchar(3) NULL,
    [CstPis] nvarchar(2) NULL,
    [CstCofins] nvarchar(2) NULL,
    [CstIpi] nvarchar(2) NULL,
    [Csosn] nvarchar(3) NULL,
    [ModalidadeBcIcms] nvarchar(1) NULL,
    [ModalidadeBcIcmsSt] nvarchar(1) NULL,
    [PercReducaoBcIcms] decimal(18,4) NULL,
    [AliquotaIcms] decimal(18,4) NULL,
    [AliquotaIcmsSt] decimal(18,4) NULL,
    [AliquotaPis] decimal(18,4) NULL,
    [AliquotaPisSt] decimal(18,4) NULL,
    [AliquotaCofins] decimal(18,4) NULL,
    [AliquotaCofinsSt] decimal(18,4) NULL,
    [AliquotaIpi] decimal(18,4) NULL,
    [PercDiferimentoIcms] decimal(18,4) NULL,
    [CodigoBeneficioFiscalUF] nvarchar(10) NULL,
    [InformacoesAdicionaisFisco] nvarchar(2000) NULL,
    [TimeStamp] rowversion NOT NULL
)
GO

CREATE TABLE [RetencaoEmNaturezaDeOperacao] (
    [Id] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [IdNaturezaDeOperacao] int NOT NULL,
    [IdContaDebito] int NOT NULL,
    [Nome] nvarchar(100) NULL,
    [Percentagem] decimal(18,4) NOT NULL,
    [TimeStamp] rowversion NOT NULL
)
GO

-- Accounts of one product (IdProduto) or one stock group (IdGrupoDeEstoque) under a nature.
CREATE TABLE [RegraDeContabilizacaoEmNaturezaDeOperacao] (
    [Id] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [IdNaturezaDeOperacao] int NOT NULL,
    [IdContaDebitoDoValorDaOperacao] int NULL,
    [IdContaCreditoDoValorDaOperacao] int NULL,
    [IdContaDebitoMovEstoque] int NULL,
    [IdContaCreditoMovEstoque] int NULL,
    [IdProduto] int NULL,
    [IdGrupoDeEstoque] int NULL,
    [TimeStamp] rowversion NOT NULL
)
GO

CREATE TABLE [IbsCbsEmNaturezaDeOperacao] (
    [Id] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [IdNaturezaDeOperacao] int NOT NULL,
    [IdGrupoDeEstoque] int NULL,
    [IdProduto] int NULL,
    [IdSituacaoTributaria] int NOT NULL,
    [IdClasseTributaria] int NOT NULL,
    [IdSituacaoTributariaRegular] int NULL,
    [IdClasseTributariaRegular] int NULL,
    [TimeStamp] rowversion NOT NULL
)
GO

CREATE TABLE [PermissaoDeAcessoANaturezaDeOperacao] (
    [Id] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [IdNatureza] int NOT NULL,
    [IdUsuario] int NOT NULL,
    [TimeStamp] rowversion NOT NULL
)
GO

-- Chart of accounts.
CREATE TABLE [ContaContabil] (
    [Id] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [Nome] nvarchar(150) NULL,
    [Classificacao] nvarchar(30) NULL,
    [CodigoReduzido] int NOT NULL,
    [Grau] int NOT NULL,
    [IdContaMae] int NULL,
    [Natureza] nvarchar(1) NULL,
    [GrupoDoDRE] nvarchar(100) NULL,
    [TipoDeCustoVariavel] nvarchar(50) NULL,
    [ExigeCentroDeCustos] bit NOT NULL,
    [ExigeUnidadeDeNegocios] bit NOT NULL,
    [IdContaIRPF] int NULL,
    [TimeStamp] rowversion NOT NULL
)
GO

-- Outgoing invoices (NF-e de saída) and their items, origins, contract allocations, volumes, events, references and withholdings.
CREATE TABLE [NotaFiscalDeSaida] (
    [Id] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [IdEmpresa] int NOT NULL,
    [IdTipo] int NOT NULL,
    [IdNaturezaDeOperacao] int NOT NULL,
    [IdCliente] int NOT NULL,
    [IdAnoAgricola] int NULL,
    [IdInscricaoEstadual] int NULL,
    [IdUnidadeDaFederacaoDoReboque] int NULL,
    [IdUnidadeDaFederacaoDoVeiculo] int NULL,
    [IdPedido] int NULL,
    [IdPesagem] int NULL,
    [IdLocalDeEntrega] int NULL,
    [IdTransportadora] int NULL,
    [DataDeEmissao] datetime NOT NULL,
    [DataDeSaida] datetime NOT NULL,
    [DataDeCarregamento] datetime NULL,
    [DataPrevistaDeEntrega] datetime NULL,
    [NumeroNotaFiscal] nvarchar(20) NULL,
    [SerieNotaFiscal] nvarchar(5) NULL,
    [ValorTotalDosProdutos] decimal(18,4) NOT NULL,
    [ValorAcrescimosEDescontos] decimal(18,4) NOT NULL,
    [ValorLiquido] decimal(18,4) NOT NULL,
    [ValorTotalDasRetencoes] decimal(18,4) NOT NULL,
    [ValorTotalParaRecebimento] decimal(18,4) NOT NULL,
    [ChaveDeAcesso] nvarchar(44) NULL,
    [Observacoes] nvarchar(max) NULL,
    [DispensaConfirmacao] bit NOT NULL,
    [ArquivoXml] nvarchar(max) NULL,
    [NumeroReciboSefaz] nvarchar(20) NULL,
    [CodigoSituacaoSefaz] nvarchar(10) NULL,
    [MotivoRejeicaoSefaz] nvarchar(500) NULL,
    [TipoDeNotaFiscal] int NOT NULL,
    [Finalidade] int NULL,
    [IsConsumidorFinal] int NULL,
    [InformacoesAdicionaisFisco] nvarchar(2000) NULL,
    [InformacoesComplementares] nvarchar(max) NULL,
    [PlacaDoVeiculo] nvarchar(10) NULL,
    [PlacaDoReboque] nvarchar(10) NULL,
    [ModalidadeFrete] int NULL,
    [SituacaoNFe] nvarchar(30) NULL,
    [DadosAgropecuarios] nvarchar(max) NULL,
    [TimeStamp] rowversion NOT NULL
)
GO

CREATE TABLE [ItemDeNotaFiscalDeSaida] (
    [Id] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [IdNota] int NOT NULL,
    [IdItem] int NULL,
    [IdUnidadeDeMedida] int NULL,
    [IdLocalDeArmazenagem] int NULL,
    [IdLote] int NULL,
    [IdRomaneio] int NULL,
    [IdImovelRural] int NULL,
    [IdContratoDeServicos] int NULL,
    [CfopSaida] int NULL,
    [Especificacoes] nvarchar(500) NULL,
    [InformacoesAdicionais] nvarchar(500) NULL,
    [Quantidade] decimal(18,4) NOT NULL,
    [ValorUnitario] decimal(18,4) NOT NULL,
    [ValorTotal] decimal(18,4) NOT NULL,
    [ValorDesconto] decimal(18,4) NOT NULL,
    [ValorFrete] decimal(18,4) NOT NULL,
    [ValorSeguro] decimal(18,4) NOT NULL,
    [ValorOutrasDespesas] decimal(18,4) NOT NULL,
    [ValorAcrescimosEDescontos] decimal(18,4) NOT NULL,
    [ValorLiquido] decimal(18,4) NOT NULL,
    [IdContaDebito] int NULL,
    [IdContaDeReceita] int NULL,
    [IdCentroDeCusto] int NULL,
    [IdCentroDeCustoDebito] int NULL,
    [IdUnidadeDeNegocio] int NULL,
    [IdUnidadeDeNegocioDebito] int NULL,
    [IsIsentoDeRetencoes] bit NOT NULL,
    [CstIcms] nvarchar(3) NULL,
    [CstPis] nvarchar(2) NULL,
    [CstCofins] nvarchar(2) NULL,
    [CstIpi] nvarchar(2) NULL,
    [Csosn] nvarchar(3) NULL,
    [CEnqIpi] nvarchar(3) NULL,
    [ModalidadeBcIcms] nvarchar(1) NULL,
    [ModalidadeBcIcmsSt] nvarchar(1) NULL,
    [MotivoDesoneracaoIcms] nvarchar(2) NULL,
    [CodigoBeneficioFiscalUF] nvarchar(10) NULL,
    [PercReducaoBcIcms] decimal(18,4) NOT NULL,
    [PercDiferimentoIcms] decimal(18,4) NOT NULL,
    [ValorBcIcms] decimal(18,4) NOT NULL,
    [ValorBcIcmsSt] decimal(18,4) NOT NULL,
    [ValorBcIcmsUfDestino] decimal(18,4) NOT NULL,
    [ValorBcIcmsDesonerado] decimal(18,4) NOT NULL,
    [ValorBcPis] decimal(18,4) NOT NULL,
    [ValorBcPisSt] decimal(18,4) NOT NULL,
    [ValorBcCofins] decimal(18,4) NOT NULL,
    [ValorBcCofinsSt] decimal(18,4) NOT NULL,
    [AliquotaIcms] decimal(18,4) NOT NULL,
    [AliquotaIcmsSt] decimal(18,4) NOT NULL,
    [AliquotaIcmsUfDestino] decimal(18,4) NOT NULL,
    [AliquotaIcmsInterestadual] decimal(18,4) NOT NULL,
    [AliquotaIcmsDesonerado] decimal(18,4) NOT NULL,
    [AliquotaPis] decimal(18,4) NOT NULL,
    [AliquotaPisSt] decimal(18,4) NOT NULL,
    [AliquotaCofins] decimal(18,4) NOT NULL,
    [AliquotaCofinsSt] decimal(18,4) NOT NULL,
    [AliquotaIpi] decimal(18,4) NOT NULL,
    [ValorIcms] decimal(18,4) NOT NULL,
    [ValorIcmsSt] decimal(18,4) NOT NULL,
    [ValorIcmsUfDestino] decimal(18,4) NOT NULL,
    [ValorIcmsDesonerado] decimal(18,4) NOT NULL,
    [ValorIpi] decimal(18,4) NOT NULL,
    [ValorPis] decimal(18,4) NOT NULL,
    [ValorPisSt] decimal(18,4) NOT NULL,
    [ValorCofins] decimal(18,4) NOT NULL,
    [ValorCofinsSt] decimal(18,4) NOT NULL,
    [IdCstIS] int NULL,
    [IdClassTribIS] int NULL,
    [ValorBcIs] decimal(18,4) NULL,
    [AliquotaIs] decimal(18,4) NULL,
    [AliquotaIsEspecifica] decimal(18,4) NULL,
    [UTribIs] nvarchar(6) NULL,
    [QuantidadeTributavelIs] decimal(18,4) NULL,
    [ValorIs] decimal(18,4) NULL,
    [TimeStamp] rowversion NOT NULL
)
GO

CREATE TABLE [LavouraDeOrigemDeNotaFiscalDeSaida] (
    [Id] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [IdItemDeNota] int NOT NULL,
    [IdLavoura] int NOT NULL,
    [Percentagem] decimal(18,4) NOT NULL,
    [Quantidade] decimal(18,4) NOT NULL,
    [TimeStamp] rowversion NOT NULL
)
GO

CREATE TABLE [ApropriacaoDeItemDeNotaFiscalDeSaidaAContratoDeVenda] (
    [Id] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [IdItemDeNota] int NOT NULL,
    [IdContrato] int NOT NULL,
    [Quantidade] decimal(18,4) NOT NULL,
    [ValorTotal] decimal(18,4) NOT NULL,
    [ValorLiquido] decimal(18,4) NOT NULL,
    [TimeStamp] rowversion NOT NULL
)
GO

CREATE TABLE [VolumeDeNotaFiscalDeSaida] (
    [Id] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [IdNota] int NOT NULL,
    [Especie] nvarchar(60) NULL,
    [PesoBruto] decimal(18,4) NULL,
    [PesoLiquido] decimal(18,4) NULL,
    [Quantidade] int NULL,
    [TimeStamp] rowversion NOT NULL
)
GO

CREATE TABLE [EventoNotaFiscalDeSaida] (
    [Id] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [IdNota] int NOT NULL,
    [TipoDeEvento] nvarchar(10) NULL,
    [NomeEvento] nvarchar(100) NULL,
    [DataEHora] datetime NOT NULL,
    [CodigoSituacao] nvarchar(10) NULL,
    [NumeroProtocolo] nvarchar(30) NULL,
    [ArquivoXml] nvarchar(max) NULL,
    [TimeStamp] rowversion NOT NULL
)
GO

CREATE TABLE [NotaFiscalDeSaidaReferenciada] (
    [Id] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [IdNota] int NOT NULL,
    [ChaveDeAcesso] nvarchar(44) NULL,
    [TimeStamp] rowversion NOT NULL
)
GO

CREATE TABLE [RetencaoEmNotaFiscalDeSaida] (
    [Id] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [IdNota] int NOT NULL,
    [IdContaDebito] int NOT NULL,
    [NomeDaRetencao] nvarchar(100) NULL,
    [Percentagem] decimal(18,4) NOT NULL,
    [Valor] decimal(18,4) NOT NULL,
    [TimeStamp] rowversion NOT NULL
)
GO

-- Grain sale contracts.
CREATE TABLE [ContratoDeVendaDeGraos] (
    [Id] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [Numero] nvarchar(20) NULL,
    [NumeroDoContratoDoCliente] nvarchar(50) NULL,
    [Criterio] nvarchar(50) NULL,
    [Tipo] nvarchar(30) NULL,
    [PrecoPorKg] decimal(18,6) NOT NULL,
    [TimeStamp] rowversion NOT NULL
)
GO

-- Documents billed by a fatura.
CREATE TABLE [ItemDeFatura] (
    [Id] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [IdFatura] int NOT NULL,
    [TipoDeOrigem] nvarchar(50) NULL,
    [IdOrigem] int NOT NULL,
    [IdContrato] int NULL,
    [Quantidade] decimal(18,4) NOT NULL,
    [TimeStamp] rowversion NOT NULL
)
GO

-- Sales orders.
CREATE TABLE [PedidoDeVenda] (
    [Id] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [IdEmpresa] int NOT NULL,
    [Numero] nvarchar(20) NULL,
    [ValorTotal] decimal(18,4) NOT NULL,
    [TimeStamp] rowversion NOT NULL
)
GO

-- Items of the delivery confirmations and their apportionment to grain sale contracts.
CREATE TABLE [ItemDeConfirmacaoDeEntrega] (
    [Id] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [IdConfirmacao] int NOT NULL,
    [IdItemDeNota] int NOT NULL,
    [Quantidade] decimal(18,4) NULL,
    [TimeStamp] rowversion NOT NULL
)
GO

CREATE TABLE [ApropriacaoDeEntregaAContratoDeVenda] (
    [Id] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [IdItemDeConfirmacaoDeEntrega] int NOT NULL,
    [IdContrato] int NOT NULL,
    [Quantidade] decimal(18,4) NOT NULL,
    [TimeStamp] rowversion NOT NULL
)
GO
