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
