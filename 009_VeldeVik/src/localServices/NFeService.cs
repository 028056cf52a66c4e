/*
 * Builds, signs, sends and prints Brazilian NF-e invoices through one NFe component and one
 * dataset component owned by each instance. InicializaComponente must run first: it points the NFe
 * component at folders, templates and the certificate, and fixes the environment and contingency
 * mode that CarregaNota later reads. CarregaNota then walks one outgoing note through many local
 * functions, writing each layout field as "name_id=value" text into the dataset, with one
 * bracketed group per item. For returns that cite a single access key, the note's items are
 * matched to the original note's items by AssociaItensDaNotaOriginal, and that match feeds both
 * the per-item reference and the IPI return percentage. The remaining public methods take an XML
 * string or an access key and sign, transmit, cancel, correct or render it, using temporary files
 * that they delete afterwards.
 */
using Constants.VO;
using Domain.ContabilidadeGerencial;
using Domain.interfaces;
using Domain.Vendas;
using GRNFe.Conector;
using GRNFe.Services;
using Infra.NFe.Conector;
using Infra.NFe.Services;
using Infra.TypeExtension;
using NFeDataSetX;
using NFeX;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace VeldeVik.localServices;

/// <summary>
/// An instance keeps state between calls: the NFe and NFeDataSet components are created once per
/// instance, configured by InicializaComponente, filled by CarregaNota and reused by the signing,
/// event and DANFE methods, so one instance should serve one issuer configuration at a time.
/// </summary>
public class NFeService
{
    /// <summary>
    /// Supplies the database name that names the per-database folder, plus the note lookups for
    /// returns, the IBS/CBS feature flag and the tax classification lookups used while loading
    /// items.
    /// </summary>
    private readonly IRepositorio repositorio;
    /// <summary>
    /// Used only to derive the MVA percentage (pMVAST) from the ICMS base and the ICMS ST base in
    /// the ST branches of both ICMS writers.
    /// </summary>
    private readonly IcmsService icmsService = new IcmsService();
    /// <summary>
    /// States listed here send contingency notes to SVC-AN; every other state goes to SVC-RS (see
    /// selecionaModoOperacao). A state missing from the list therefore silently falls to the SVC-RS
    /// branch.
    /// </summary>
    private static readonly List<string> estadosSvcNacional = new List<string>
    {
        "AC", "AL", "AP", "MG", "PB", "RJ", "RS", "RR", "RO", "SC", "SE", "SP", "TO", "DF",
    };

    public NFeService(IRepositorio repositorio)
    {
        this.repositorio = repositorio;
    }

    /// <summary>
    /// Single component for signing, sending, events and DANFE export; its Ambiente and
    /// ModoOperacao, set in InicializaComponente, are also read while CarregaNota writes the
    /// destination name and tpEmis.
    /// </summary>
    public spdNFeX NFe { get; } = new spdNFeX();

    /// <summary>
    /// Receives the note field by field through SetCampo; the Incluir/IncluirItem/IncluirParte
    /// calls and their matching Salvar calls decide which group each field lands in.
    /// </summary>
    public spdNFeDataSetX NFeDataSet { get; } = new spdNFeDataSetX();

    /// <summary>
    /// Uses only the whole hours of the base offset and always writes ":00" for minutes, e.g. a
    /// base offset of -3h gives "-03:00" and +5:30 gives "+05:00"; the sign comes from the
    /// "+00;-00" section format.
    /// </summary>
    public string UtcOffset => $"{System.TimeZoneInfo.Local.BaseUtcOffset.Hours:+00;-00}:00";

    public string CaminhoBaseArquivosNFe
    {
        get
        {
            // A null parameter becomes an empty path; the folder is created on every read, so any
            // getter call can touch the file system.
            var path = DataAccess.Context.AppDataContext.Parameters.CaminhoArquivosNFe ?? "";
            if (!System.IO.Directory.Exists(path)) System.IO.Directory.CreateDirectory(path);
            return path;
        }
    }

    public string CaminhoEspecificoArquivosNFe
    {
        get
        {
            // Per-database subfolder under the base folder: logs, temporary files, downloads,
            // recipient XML and the import declaration file are kept apart per database, while
            // schemas, templates, server lists and the certificate stay shared in the base folder.
            var pathEspecifico = $"{CaminhoBaseArquivosNFe}\\{repositorio.DatabaseName}";
            if (!System.IO.Directory.Exists(pathEspecifico)) System.IO.Directory.CreateDirectory(pathEspecifico);
            return pathEspecifico;
        }
    }

    /// <summary>
    /// Written into verProc_B27, so every loaded note carries the assembly version of the running
    /// application.
    /// </summary>
    public string CurrentAppVersion => Assembly.GetExecutingAssembly().GetName().Version.ToString().Trim();

    /// <summary>
    /// Must run before CarregaNota and before any signing or sending call, because the environment,
    /// contingency mode and folder paths set here are read by those later steps.
    /// </summary>
    public void InicializaComponente(EmpresaBO empresa, InscricaoEstadualBO inscricaoEstadual)
    {
        NFe.ConfigurarSoftwareHouse("00000000000000", "SOFTWARE_HOUSE_TOKEN");
        // Anything that is not production is treated as homologation, so the component never runs
        // with an unset environment.
        NFe.Ambiente = inscricaoEstadual.IsAmbienteNFeProducao ? Ambiente.akProducao : Ambiente.akHomologacao;
        // Mode depends on both the configured NF-e mode and the issuer's state; tpEmis_B22 is
        // later derived from this value, so the two always agree.
        NFe.ModoOperacao = selecionaModoOperacao(inscricaoEstadual.ModoNFe, inscricaoEstadual.Endereco.Municipio.Estado.Sigla);
        NFe.AnexarDanfePDF = true;
        // Server list files live in the shared base folder; the lines below split shared resources
        // (schemas, templates) from per-database output folders (logs, XML, temp, downloads).
        NFe.ArquivoServidoresHom = $"{CaminhoBaseArquivosNFe}\\nfeServidoresHom.ini";
        NFe.ArquivoServidoresProd = $"{CaminhoBaseArquivosNFe}\\nfeServidoresProd.ini";
        NFe.CNPJ = empresa.CnpjCpf.DesformataCnpjCpf();
        NFe.DiretorioEsquemas = $"{CaminhoBaseArquivosNFe}\\Esquemas";
        NFe.DiretorioLog = $"{CaminhoEspecificoArquivosNFe}\\Log\\";
        NFe.DiretorioTemplates = $"{CaminhoBaseArquivosNFe}\\Templates";
        NFe.DiretorioXmlDestinatario = $"{CaminhoEspecificoArquivosNFe}\\XmlDestinatario";
        NFe.DiretorioLogErro = $"{CaminhoEspecificoArquivosNFe}\\LogErro";
        NFe.DiretorioTemporario = $"{CaminhoEspecificoArquivosNFe}\\Temporario";
        NFe.DiretorioDownloads = $"{CaminhoEspecificoArquivosNFe}\\Downloads";
        // DANFE layouts are loaded from the shared templates folder; both portrait and landscape
        // files must exist there for printing to work.
        NFe.ModeloRetrato = $"{CaminhoBaseArquivosNFe}\\Templates\\Vm60\\Danfe\\Retrato.rtm";
        NFe.ModeloPaisagem = $"{CaminhoBaseArquivosNFe}\\Templates\\Vm60\\Danfe\\paisagem.rtm";
        NFe.UF = inscricaoEstadual.Endereco.Municipio.Estado.Sigla;
        NFe.ValidarEsquemaAntesEnvio = true;
        NFe.ImprimirDuplicata = true;
        NFe.VersaoManual = "6.0";
        NFe.DanfeSimplificado = false;
        NFe.AtualizarArquivoServidores = true;
        NFe.ConexaoSegura = true;
        NFe.HttpLibs = "wininet,sbb";
        // Default certificate comes from the shared base folder; UsaCertificadoDoEmitente can
        // replace path and password after this method has run.
        NFe.CaminhoCertificado = $"{CaminhoBaseArquivosNFe}\\DraleLia.pfx";
        NFe.SenhaCertificado = "CERTIFICATE_PASSWORD";
        NFe.FraseContingencia = "DANFE em contingência";
        NFe.FraseHomologacao = "SEM VALOR FISCAL";
        NFe.QtdeCopias = 1;
        NFe.ImprimirVolume = true;
        NFe.ImprimirDuplicata = false;
        NFe.InfCplMaxCol = 68;
        NFe.InfCplMaxRow = 7;
        // Depends on DiretorioTemplates having been assigned above; moving this line before that
        // assignment would build the path from an unset value.
        NFeDataSet.DicionarioXML = $"{NFe.DiretorioTemplates}\\Conversor\\NFeDataSets.xml";

        // Homologation is checked before production; if the CSRT for the active environment is
        // null, no CSRT or CSRT id is set at all and the other environment's values are never used
        // as a fallback.
        if (inscricaoEstadual.IsAmbienteNFeHomologacao && inscricaoEstadual.Endereco.Municipio.Estado.CsrtNFeHomologacao != null)
        {
            NFe.CSRT = inscricaoEstadual.Endereco.Municipio.Estado.CsrtNFeHomologacao;
            NFe.IdCSRT = inscricaoEstadual.Endereco.Municipio.Estado.IdCsrtNFeHomologacao.ToString();
        }
        else if (inscricaoEstadual.IsAmbienteNFeProducao && inscricaoEstadual.Endereco.Municipio.Estado.CsrtNFeProducao != null)
        {
            NFe.CSRT = inscricaoEstadual.Endereco.Municipio.Estado.CsrtNFeProducao;
            NFe.IdCSRT = inscricaoEstadual.Endereco.Municipio.Estado.IdCsrtNFeProducao.ToString();
        }
    }

    /// <summary>
    /// Loads one outgoing note into the dataset. When cnpjCpfDoContabilista is null no
    /// authorized-download group is written. Every validation failure throws a plain Exception with
    /// a Portuguese message naming the missing data, stopping the load midway.
    /// </summary>
    public void CarregaNota(NotaFiscalDeSaidaBO nota, string? cnpjCpfDoContabilista = null)
    {
        // Read before the note is opened because both the per-item import groups and the totals
        // consult this list; null means the declaration file does not exist.
        var declaracoesDeImportacao = carregaDeclaracoesDeImportacao();
        // Computed first because carregaNotasReferenciadas and
        // carregaNotasReferenciadasPeloArquivo skip their NREF groups whenever a key is found, and
        // carregaItemReferenciado writes it per item instead.
        var chaveReferenciadaNosItens = obtemChaveReferenciadaNosItens();

        // Opens the note; everything up to Salvar at the end of this method is written into it,
        // with IncluirItem/SalvarItem bracketing each item.
        NFeDataSet.Incluir();
        carregaIdentificacao();
        carregaAutorizacao();
        carregaNotasReferenciadas();
        carregaNotasReferenciadasPeloArquivo();
        carregaEmitente();
        carregaLocalDeEntrega();
        carregaDestinatario();

        // Materialized once so the item loop, the totals and the return matching all see the same
        // sequence and the same item instances, which are the dictionary keys used by
        // numerosDosItensReferenciados.
        var itens = nota.Itens.ToList();
        // Order matters: itensDaNotaOriginal and itens must both be assigned before
        // obtemNumerosDosItensReferenciados runs, and all three before the local functions that
        // read them are called.
        var itensDaNotaOriginal = obtemItensDaNotaOriginal();
        var numerosDosItensReferenciados = obtemNumerosDosItensReferenciados();

        // Totals are computed straight from the item list, not from the fields written per item,
        // so they are written before the loop without depending on it.
        carregaTotal();
        carregaTotalIcmsUfDestino();

        // One-based item number, shared with carregaItem and every per-item error message;
        // numeroDoItem - 1 is the zero-based index into the import declarations.
        var numeroDoItem = 0;
        foreach (var item in itens)
        {
            NFeDataSet.IncluirItem();
            numeroDoItem++;
            carregaItem(item);
            carregaProduto(item);
            carregaDetalheExportacao();
            // The nth item takes the nth declaration, so the declaration file must hold at least
            // as many declarations as the note has items whenever it exists with content.
            if (declaracoesDeImportacao is not null && declaracoesDeImportacao.Any())
            {
                carregaDeclaracaoDeImportacao(numeroDoItem - 1);
            }

            carregaOrigem(item);
            carregaICMS(item);
            carregaIcmsUfDestino(item);
            carregaIPI(item);
            if (declaracoesDeImportacao is not null && declaracoesDeImportacao.Any())
            {
                carregaImpostoDeImportacao(numeroDoItem - 1);
            }

            carregaPis(item);
            carregaPisSt(item);
            carregaCofins(item);
            carregaCofinsSt(item);
            carregaIbsCbs(item);
            carregaDevolucaoDeIpi(item);
            // Written last inside the item group so the reference to the original note's item
            // follows all of the item's tax groups.
            carregaItemReferenciado(item);
            NFeDataSet.SalvarItem();
        }

        // Note-level groups that follow the items; Salvar then closes the note that Incluir
        // opened.
        carregaVolumes();
        carregaCobranca();
        carregaPagamento();
        carregaTransporte();
        carregaResponsavelTecnico();
        carregaInformacoesAdicionais();
        carregaExportacaoPaisEstrangeiro();
        carregaDadosAgropecuarios();
        NFeDataSet.Salvar();

        // Checks the two required nullable choices before writing any identification field, then
        // writes the header group (B fields) including issue, exit and optional delivery dates
        // with the local UTC offset.
        void carregaIdentificacao()
        {
            if (!nota.Finalidade.HasValue)
            {
                throw new Exception("Finalidade não informada!");
            }

            if (!nota.IsConsumidorFinal.HasValue)
            {
                throw new Exception("Opção de consumidor final (sim/não) não realizada!");
            }

            NFeDataSet.SetCampo($"Id_A03=");
            NFeDataSet.SetCampo($"versao_A02=4.00");
            // Estado.Id is written as the state code, so state ids are expected to match the codes
            // the layout uses; carregaProduto formats the same id as two digits for the fuel
            // origin.
            NFeDataSet.SetCampo($"cUF_B02={nota.InscricaoEstadual.Endereco.Municipio.Estado.Id}");
            // Random numeric code in the range 1 to 99999998, since Next excludes its upper bound;
            // a new Random is built on each call.
            NFeDataSet.SetCampo($"cNF_B03={new Random().Next(1, 99999999)}");
            NFeDataSet.SetCampo($"natOp_B04={nota.NaturezaDeOperacao.Descricao}");
            NFeDataSet.SetCampo("mod_B06=55");
            NFeDataSet.SetCampo($"serie_B07={nota.SerieNotaFiscal}");
            NFeDataSet.SetCampo($"nNF_B08={nota.NumeroNotaFiscal}");
            NFeDataSet.SetCampo($"dhEmi_B09={nota.DataDeEmissao:yyyy-MM-dd'T'HH:mm:ss}{UtcOffset}");
            NFeDataSet.SetCampo($"dhsaient_B10={nota.DataDeSaida:yyyy-MM-dd'T'HH:mm:ss}{UtcOffset}");
            if (nota.DataPrevistaDeEntrega.HasValue)
            {
                NFeDataSet.SetCampo($"dPrevEntrega_B10a={nota.DataPrevistaDeEntrega:yyyy-MM-dd'T'HH:mm:ss}{UtcOffset}");
            }

            NFeDataSet.SetCampo($"tpNF_B11={nota.TipoDeNotaFiscal}");
            NFeDataSet.SetCampo($"idDest_B11a={codigoDeIdentificacaoDoLocalDeDestino()}");
            NFeDataSet.SetCampo($"cMunFG_B12={nota.InscricaoEstadual.Endereco.Municipio.CodigoIBGE}");
            NFeDataSet.SetCampo($"tpImp_B21=1");
            // Derived from the mode chosen in InicializaComponente: normal gives 1, SVC-AN gives 6
            // and SVC-RS gives 7, so calling this before initialization writes the component's
            // default mode.
            NFeDataSet.SetCampo($"tpEmis_B22={selecionaTipoDeEmissao(NFe.ModoOperacao)}");
            NFeDataSet.SetCampo("cDV_B23=0");
            // Compares the environment text with "Produção"; any other text gives 2, so this must
            // agree with the IsAmbienteNFeProducao flag used to set NFe.Ambiente.
            NFeDataSet.SetCampo($"tpAmb_B24={(nota.InscricaoEstadual.AmbienteNFe == "Produção" ? "1" : "2")}");
            NFeDataSet.SetCampo($"finNFe_B25={nota.Finalidade}");
            NFeDataSet.SetCampo($"indFinal_B25a={nota.IsConsumidorFinal}");
            NFeDataSet.SetCampo($"procEmi_B26=0");
            NFeDataSet.SetCampo($"verProc_B27={CurrentAppVersion}");
            // Fixed values: indPres 9 (non-presential, other) and indIntermed 0 (no intermediary
            // platform) for every note loaded here.
            NFeDataSet.SetCampo("indPres_B25b=9");
            NFeDataSet.SetCampo("indIntermed_B25c=0");
            // Contingency notes must carry the time contingency began and a justification; a
            // missing time throws before either field is written.
            if (NFe.ModoOperacao != ModoOperacaoNFe.moNormal)
            {
                if (!nota.InscricaoEstadual.DataEHoraContingencia.HasValue)
                {
                    throw new Exception("Data e hora da entrada em contingência não informada!");
                }

                NFeDataSet.SetCampo($"dhCont_B28={nota.InscricaoEstadual.DataEHoraContingencia.Value:yyyy-MM-dd'T'HH:mm:ss}{UtcOffset}");
                NFeDataSet.SetCampo("xJust_B29=Problemas de comunicação com a SEFAZ de origem.");
            }
        }

        // Foreign clients give 3; otherwise the first two digits of the IBGE municipality codes,
        // which are the state part, decide: codes starting 35 and 35 give 1 (internal), 35 and 33
        // give 2 (interstate).
        string codigoDeIdentificacaoDoLocalDeDestino()
        {
            if (nota.Cliente.IsEstrangeiro)
            {
                return "3";
            }
            else if (nota.Cliente.Municipio.CodigoIBGE.Left(2) == nota.InscricaoEstadual.Endereco.Municipio.CodigoIBGE.Left(2))
            {
                return "1";
            }
            else
            {
                return "2";
            }
        }


        // Writes one autXML group authorizing the accountant to download the XML; a 14-character
        // value is taken as a CNPJ and any other length as a CPF, so the caller must pass digits
        // only.
        void carregaAutorizacao()
        {
            if (cnpjCpfDoContabilista == null)
                return;

            NFeDataSet.IncluirParte("autXML");
            NFeDataSet.SetCampo(cnpjCpfDoContabilista.Length == 14
                ? $"CNPJ_GA02={cnpjCpfDoContabilista}"
                : $"CPF_GA03={cnpjCpfDoContabilista}");
            NFeDataSet.SalvarParte("autXML");
        }


        // Returns a key only for a return note whose referenced notes, after trimming and dropping
        // blanks, hold exactly one distinct key; e.g. two references with the same key give that
        // key, two different keys give null and the references are written as ordinary NREF groups
        // instead.
        string obtemChaveReferenciadaNosItens()
        {
            if (!nota.IsDevolucao || nota.NotasReferenciadas == null)
                return null;

            var chaves = nota.NotasReferenciadas
                .Where(n => !string.IsNullOrEmpty(n.ChaveDeAcesso?.Trim()))
                .Select(n => n.ChaveDeAcesso.Trim())
                .Distinct()
                .ToList();

            if (chaves.Count != 1)
                return null;

            return chaves[0];
        }

        // Without a single referenced key there is nothing to match, so an empty map is returned
        // and no item gets nItem_VC03 or a partial IPI return percentage.
        Dictionary<NotaFiscalDeSaidaBO.Item, int> obtemNumerosDosItensReferenciados()
        {
            if (chaveReferenciadaNosItens == null)
            {
                return new Dictionary<NotaFiscalDeSaidaBO.Item, int>();
            }

            return AssociaItensDaNotaOriginal(itens, itensDaNotaOriginal);
        }

        // Looks the key up first as a purchase note of the same client, then as an outgoing note;
        // items are ordered by Id so that list position plus one is the item number in the
        // original note.
        List<(int? IdItemDeEstoque, decimal Quantidade, decimal ValorUnitario, string Especificacoes)> obtemItensDaNotaOriginal()
        {
            if (chaveReferenciadaNosItens == null)
            {
                return new();
            }

            var notaEntrada = repositorio.NotasFiscaisDeCompra
                .ConsultaNota(nota.IdCliente, chaveReferenciadaNosItens);

            if (notaEntrada != null)
            {
                return notaEntrada.Itens
                    .OrderBy(i => i.Id)
                    .Select(i => (i.IdItem, i.Quantidade, i.ValorUnitario,
                                  i.Especificacoes))
                    .ToList();
            }

            var notaOriginal = repositorio.NotasFiscaisDeSaida
                .Lista(new[] { chaveReferenciadaNosItens })
                .FirstOrDefault();

            if (notaOriginal != null)
            {
                return notaOriginal.Itens
                    .OrderBy(i => i.Id)
                    .Select(i => (i.IdItem, i.Quantidade, i.ValorUnitario,
                                  i.Especificacoes))
                    .ToList();
            }

            return new();
        }

        // Each item of a single-key return gets a VC group with that key; nItem_VC03 is added only
        // when the matcher found an original item for it.
        void carregaItemReferenciado(NotaFiscalDeSaidaBO.Item item)
        {
            if (chaveReferenciadaNosItens == null)
            {
                return;
            }

            NFeDataSet.IncluirParte("VC");
            NFeDataSet.SetCampo($"chaveAcesso_VC02={chaveReferenciadaNosItens}");
            // Lookup uses the item instance as key, which works because
            // numerosDosItensReferenciados was built from this same itens list.
            if (numerosDosItensReferenciados.TryGetValue(item, out var numeroDoItemReferenciado))
            {
                NFeDataSet.SetCampo($"nItem_VC03={numeroDoItemReferenciado}");
            }
            NFeDataSet.SalvarParte("VC");
        }

        // One NREF group per referenced note, writing the access key as given (untrimmed); skipped
        // entirely when the single key is carried per item instead.
        void carregaNotasReferenciadas()
        {
            if (chaveReferenciadaNosItens != null)
            {
                return;
            }

            if (nota.NotasReferenciadas != null && nota.NotasReferenciadas.Any())
            {
                foreach (var notaReferenciada in nota.NotasReferenciadas)
                {
                    NFeDataSet.IncluirParte("NREF");
                    NFeDataSet.SetCampo($"refNFe_BA02={notaReferenciada.ChaveDeAcesso}");
                    NFeDataSet.SalvarParte("NREF");
                }
            }
        }

        // Optional producer-note references read from NFProdutorReferenciada.txt in the base
        // folder; skipped when a per-item key exists or the file is absent.
        void carregaNotasReferenciadasPeloArquivo()
        {
            if (chaveReferenciadaNosItens != null || !Directory.Exists(CaminhoBaseArquivosNFe) || !File.Exists($"{CaminhoBaseArquivosNFe}\\NFProdutorReferenciada.txt"))
            {
                return;
            }

            var lines = File.ReadAllLines($"{CaminhoBaseArquivosNFe}\\NFProdutorReferenciada.txt");

            var delimiter = new[] { '=' };

            var chaveValor = new List<string>();

            var chavesValores = new List<List<string>>();

            var i = 0;

            // Every line must have the form key=value; only the text after the first "=" is kept,
            // and a line without "=" throws when index 1 is read.
            foreach (var line in lines)
            {
                string[] resultado = line.Split(delimiter);
                chaveValor.Add(resultado[1]);

                i++;
                // Groups values in blocks of seven lines; e.g. a 15-line file yields two groups
                // and the last line is dropped because its block never reaches seven.
                if (i == 7)
                {
                    i = 0;
                    chavesValores.Add(chaveValor.ToList());
                    chaveValor = new List<string>();
                }
            }

            // Values are mapped by position, not by key, so the lines of each block must appear in
            // the order cUF, AAMM, CPF, IE, mod, serie, nNF.
            foreach (var lista in chavesValores)
            {
                NFeDataSet.IncluirParte("NREF");
                NFeDataSet.SetCampo($"cUF_BA11={lista[0]}");
                NFeDataSet.SetCampo($"AAMM_BA12={lista[1]}");
                NFeDataSet.SetCampo($"CPF_BA14={lista[2]}");
                NFeDataSet.SetCampo($"IE_BA15={lista[3]}");
                NFeDataSet.SetCampo($"mod_BA16={lista[4]}");
                NFeDataSet.SetCampo($"serie_BA17={lista[5]}");
                NFeDataSet.SetCampo($"nNF_BA18={lista[6]}");
                NFeDataSet.SalvarParte("NREF");
            }
        }

        // All emitter address checks run before any emitter field is written; a regime code of 0
        // is treated as unset.
        void carregaEmitente()
        {
            if (nota.Empresa.CodigoRegimeTributario == 0)
            {
                throw new Exception("Regime tributário do emitente não informado!");
            }

            if (string.IsNullOrEmpty(nota.InscricaoEstadual.Endereco.Logradouro))
            {
                throw new Exception("Endereço do emitente não contém o logradouro!");
            }

            if (string.IsNullOrEmpty(nota.InscricaoEstadual.Endereco.Numero))
            {
                throw new Exception("Endereço do emitente não contém o número!");
            }

            if (string.IsNullOrEmpty(nota.InscricaoEstadual.Endereco.Bairro))
            {
                throw new Exception("Endereço do emitente não contém o bairro!");
            }

            if (string.IsNullOrEmpty(nota.InscricaoEstadual.Endereco.Municipio.Nome))
            {
                throw new Exception("Endereço do emitente não contém o município!");
            }

            if (string.IsNullOrEmpty(nota.InscricaoEstadual.Endereco.Cep))
            {
                throw new Exception("Endereço do emitente não contém o CEP!");
            }

            NFeDataSet.SetCampo($"CRT_C21={nota.Empresa.CodigoRegimeTributario}");
            // CPF or CNPJ is chosen from the company type, and the stored value is stripped of its
            // formatting before writing.
            NFeDataSet.SetCampo(nota.Empresa.IsJuridica
                ? $"CNPJ_C02={nota.Empresa.CnpjCpf.DesformataCnpjCpf()}"
                : $"CPF_C02a={nota.Empresa.CnpjCpf.DesformataCnpjCpf()}");
            NFeDataSet.SetCampo($"xNome_C03={nota.Empresa.RazaoSocial}");
            NFeDataSet.SetCampo($"xFant_C04={nota.Empresa.Nome}");
            NFeDataSet.SetCampo($"xLgr_C06={nota.InscricaoEstadual.Endereco.Logradouro}");
            NFeDataSet.SetCampo($"nro_C07={nota.InscricaoEstadual.Endereco.Numero}");
            NFeDataSet.SetCampo($"xBairro_C09={nota.InscricaoEstadual.Endereco.Bairro}");
            NFeDataSet.SetCampo($"cMun_C10={nota.InscricaoEstadual.Endereco.Municipio.CodigoIBGE}");
            NFeDataSet.SetCampo($"xMun_C11={nota.InscricaoEstadual.Endereco.Municipio.Nome}");
            NFeDataSet.SetCampo($"UF_C12={nota.InscricaoEstadual.Endereco.Municipio.Estado.Sigla}");
            // CEP, phone and IE are reduced to digits, e.g. a CEP typed as "01234-567" becomes
            // 01234567.
            NFeDataSet.SetCampo($"CEP_C13={nota.InscricaoEstadual.Endereco.Cep.RemoveNonNumericChars()}");
            // Emitter country is fixed to Brazil (1058); foreign addresses are only handled for
            // the recipient and the delivery place.
            NFeDataSet.SetCampo("cPais_C14=1058");
            NFeDataSet.SetCampo("xPais_C15=BRASIL");
            if (!string.IsNullOrEmpty(nota.Empresa.Telefone))
            {
                NFeDataSet.SetCampo($"fone_C16={nota.Empresa.Telefone.RemoveNonNumericChars()}");
            }

            NFeDataSet.SetCampo($"IE_C17={nota.InscricaoEstadual.Numero.RemoveNonNumericChars()}");
        }

        // Foreign recipients use InscricaoMunicipal as the foreign id instead of CNPJ or CPF; the
        // name is replaced by the required homologation text when NFe.Ambiente is homologation, so
        // initialization must come first.
        void carregaDestinatario()
        {
            if (nota.Cliente.IsEstrangeiro)
            {
                NFeDataSet.SetCampo($"idEstrangeiro_E03a={nota.Cliente.InscricaoMunicipal}");
            }
            else
            {
                NFeDataSet.SetCampo(nota.Cliente.Juridica
                ? $"CNPJ_E02={nota.Cliente.Cnpj}"
                : $"CPF_E03={nota.Cliente.Cpf}");
            }

            NFeDataSet.SetCampo($"xNome_E04={(NFe.Ambiente == Ambiente.akHomologacao ? "NF-E EMITIDA EM AMBIENTE DE HOMOLOGACAO - SEM VALOR FISCAL" : nota.Cliente.Nome)}");
            if (string.IsNullOrEmpty(nota.Cliente.Logradouro))
            {
                throw new Exception("Endereço do destinatário não contém o logradouro!");
            }
            NFeDataSet.SetCampo($"xLgr_E06={nota.Cliente.Logradouro}");
            if (string.IsNullOrEmpty(nota.Cliente.Numero))
            {
                throw new Exception("Endereço do destinatário não contém o número!");
            }
            NFeDataSet.SetCampo($"nro_E07={nota.Cliente.Numero}");
            if (!string.IsNullOrEmpty(nota.Cliente.Complemento))
            {
                NFeDataSet.SetCampo($"xCpl_E08={nota.Cliente.Complemento}");
            }
            if (string.IsNullOrEmpty(nota.Cliente.Bairro))
            {
                throw new Exception("Endereço do destinatário não contém o bairro!");
            }
            NFeDataSet.SetCampo($"xBairro_E09={nota.Cliente.Bairro}");
            // The municipality is checked through its id, and a zero id throws; a nonzero id is
            // assumed to have a loaded Municipio with state.
            if (nota.Cliente.IdMunicipio == 0)
            {
                throw new Exception("Endereço do destinatário não contém o município!");
            }
            NFeDataSet.SetCampo($"cMun_E10={nota.Cliente.Municipio.CodigoIBGE}");
            NFeDataSet.SetCampo($"xMun_E11={nota.Cliente.Municipio.Nome}");
            NFeDataSet.SetCampo($"UF_E12={nota.Cliente.Municipio.Estado.Sigla}");
            if (!string.IsNullOrEmpty(nota.Cliente.Cep))
            {
                NFeDataSet.SetCampo($"CEP_E13={nota.Cliente.Cep.RemoveNonNumericChars()}");
            }
            NFeDataSet.SetCampo($"cPais_E14={nota.Cliente.Pais.CodigoRFB}");
            NFeDataSet.SetCampo($"xPais_E15={nota.Cliente.Pais.Nome}");
            if (!string.IsNullOrEmpty(nota.Cliente.Telefone))
            {
                NFeDataSet.SetCampo($"fone_E16={nota.Cliente.Telefone.RemoveNonNumericChars()}");
            }

            if (nota.Cliente.IsPossuiInscricaoEstadual)
            {
                NFeDataSet.SetCampo($"IE_E17={nota.Cliente.InscricaoEstadual.RemoveNonNumericChars()}");
            }

            // indIEDest: 1 when the client has an IE, 2 when exempt, 9 otherwise; the IE check
            // wins even if the exempt flag is also set.
            if (nota.Cliente.IsPossuiInscricaoEstadual)
            {
                NFeDataSet.SetCampo($"indIEDest_E16a=1");
            }
            else if (nota.Cliente.IsIsentoDeInscricaoEstadual)
            {
                NFeDataSet.SetCampo($"indIEDest_E16a=2");
            }
            else
            {
                NFeDataSet.SetCampo($"indIEDest_E16a=9");
            }

            if (!string.IsNullOrWhiteSpace(nota.Cliente.EmailNFe))
            {
                // E-mail is cut to its first 60 characters.
                NFeDataSet.SetCampo($"email_E19={nota.Cliente.EmailNFe.Left(60)}");
            }
        }

        // Delivery place is written only when both its id and the loaded object are present, and
        // follows the same validations as the recipient address.
        void carregaLocalDeEntrega()
        {
            if (nota.IdLocalDeEntrega == null || nota.LocalDeEntrega == null)
                return;

            NFeDataSet.SetCampo(nota.LocalDeEntrega.Juridica
                ? $"CNPJ_G02={nota.LocalDeEntrega.Cnpj}"
                : $"CPF_G02a={nota.LocalDeEntrega.Cpf}");
            NFeDataSet.SetCampo($"xNome_G02b={(NFe.Ambiente == Ambiente.akHomologacao ? "NF-E EMITIDA EM AMBIENTE DE HOMOLOGACAO - SEM VALOR FISCAL" : nota.LocalDeEntrega.Nome)}");
            if (string.IsNullOrEmpty(nota.LocalDeEntrega.Logradouro))
            {
                throw new Exception("Local de entrega não contém o logradouro!");
            }
            NFeDataSet.SetCampo($"xLgr_G03={nota.LocalDeEntrega.Logradouro}");
            if (string.IsNullOrEmpty(nota.LocalDeEntrega.Numero))
            {
                throw new Exception("Local de entrega não contém o número!");
            }
            NFeDataSet.SetCampo($"nro_G04={nota.LocalDeEntrega.Numero}");
            if (!string.IsNullOrEmpty(nota.LocalDeEntrega.Complemento))
            {
                NFeDataSet.SetCampo($"xCpl_G05={nota.LocalDeEntrega.Complemento}");
            }
            if (string.IsNullOrEmpty(nota.LocalDeEntrega.Bairro))
            {
                throw new Exception("Local de entrega não contém o bairro!");
            }
            NFeDataSet.SetCampo($"xBairro_G06={nota.LocalDeEntrega.Bairro}");
            if (nota.LocalDeEntrega.IdMunicipio == 0)
            {
                throw new Exception("Local de entrega não contém o município!");
            }
            NFeDataSet.SetCampo($"cMun_G07={nota.LocalDeEntrega.Municipio.CodigoIBGE}");
            NFeDataSet.SetCampo($"xMun_G08={nota.LocalDeEntrega.Municipio.Nome}");
            NFeDataSet.SetCampo($"UF_G09={nota.LocalDeEntrega.Municipio.Estado.Sigla}");
            if (!string.IsNullOrEmpty(nota.LocalDeEntrega.Cep))
            {
                NFeDataSet.SetCampo($"CEP_G10={nota.LocalDeEntrega.Cep.RemoveNonNumericChars()}");
            }
            NFeDataSet.SetCampo($"cPais_G11={nota.LocalDeEntrega.Pais.CodigoRFB}");
            NFeDataSet.SetCampo($"xPais_G12={nota.LocalDeEntrega.Pais.Nome}");
            if (!string.IsNullOrEmpty(nota.LocalDeEntrega.Telefone))
            {
                NFeDataSet.SetCampo($"fone_G13={nota.LocalDeEntrega.Telefone.RemoveNonNumericChars()}");
            }
            if (!string.IsNullOrWhiteSpace(nota.LocalDeEntrega.EmailNFe))
            {
                NFeDataSet.SetCampo($"email_G14={nota.LocalDeEntrega.EmailNFe.Left(60)}");
            }
            if (nota.LocalDeEntrega.IsPossuiInscricaoEstadual)
            {
                NFeDataSet.SetCampo($"IE_G15={nota.LocalDeEntrega.InscricaoEstadual.RemoveNonNumericChars()}");
            }
        }

        // Unlike the other text files, the declaration file is read from the per-database folder;
        // a missing folder or file returns null, which disables every import group and keeps vII
        // at zero.
        List<DeclaracaoDeImportacao>? carregaDeclaracoesDeImportacao()
        {
            if (!Directory.Exists(CaminhoEspecificoArquivosNFe) || !File.Exists($"{CaminhoEspecificoArquivosNFe}\\DeclaracaoDeImportacao.txt"))
            {
                return null;
            }

            var lines = File.ReadAllLines($"{CaminhoEspecificoArquivosNFe}\\DeclaracaoDeImportacao.txt");

            return new DeclaracaoDeImportacaoDeserializer().DesserializaDeclaracoes(lines);
        }

        // Item number is the loop counter, so items are numbered 1, 2, 3 in list order regardless
        // of their ids.
        void carregaItem(NotaFiscalDeSaidaBO.Item item)
        {
            NFeDataSet.SetCampo($"nItem_H02={numeroDoItem}");
        }

        // Product data comes from the stock item; a missing stock item, NCM or output CFOP throws
        // with the item number and description.
        void carregaProduto(NotaFiscalDeSaidaBO.Item item)
        {
            if (item.ItemDeEstoque == null)
            {
                throw new Exception($"Item {numeroDoItem} - {item.Especificacoes} sem código!");
            }

            NFeDataSet.SetCampo($"cProd_I02={item.ItemDeEstoque.Id}");
            // A blank GTIN is written as "SEM GTIN", and the same value is reused for
            // cEANTrib_I12.
            var gtin = string.IsNullOrEmpty(item.ItemDeEstoque.GTIN) ? "SEM GTIN" : item.ItemDeEstoque.GTIN;
            NFeDataSet.SetCampo($"cEAN_I03={gtin}");
            // Line breaks become spaces and the description is trimmed and cut to 120 characters.
            NFeDataSet.SetCampo($"xProd_I04={item.Especificacoes.Replace("\n", " ").Replace("\r", " ").Trim().Truncate(120)}");
            if (!string.IsNullOrWhiteSpace(item.InformacoesAdicionais))
            {
                NFeDataSet.SetCampo($"infAdProd_V01={item.InformacoesAdicionais.Replace("\n", " ").Replace("\r", " ").Trim()}");
            }
            if (string.IsNullOrEmpty(item.ItemDeEstoque.CodigoNcm))
            {
                throw new Exception($"Item {numeroDoItem} - {item.Especificacoes} sem código NCM!");
            }
            NFeDataSet.SetCampo($"NCM_I05={item.ItemDeEstoque.CodigoNcm}");
            if (!string.IsNullOrEmpty(item.ItemDeEstoque.Cest))
            {
                NFeDataSet.SetCampo($"CEST_I05c={item.ItemDeEstoque.Cest}");
            }
            if (item.CodigoBeneficioFiscalUF != null)
            {
                NFeDataSet.SetCampo($"cBenef_I05f={item.CodigoBeneficioFiscalUF}");
            }
            if (!item.CfopSaida.HasValue)
            {
                throw new Exception($"Item {numeroDoItem} - {item.Especificacoes} sem CFOP de saída!");
            }
            NFeDataSet.SetCampo($"CFOP_I08={item.CfopSaida}");
            NFeDataSet.SetCampo($"uCom_I09={item.UnidadeDeMedida.Abreviatura}");
            // Numbers are formatted with the current culture and commas are then replaced by dots;
            // e.g. 1,5 formats as "1.5", and a unit price of 2 formats as "2.00" ("0.00########"
            // keeps 2 to 10 decimals).
            NFeDataSet.SetCampo($"qCom_I10={item.Quantidade.ToString("0.####").Replace(",", ".")}");
            NFeDataSet.SetCampo($"vUnCom_I10a={item.ValorUnitario.ToString("0.00########").Replace(",", ".")}");
            NFeDataSet.SetCampo($"vProd_I11={item.ValorTotal.ToString("0.00").Replace(",", ".")}");
            NFeDataSet.SetCampo($"cEANTrib_I12={gtin}");
            NFeDataSet.SetCampo($"uTrib_I13={item.ItemDeEstoque.UnidadeDeMedidaTributavel.Abreviatura}");
            NFeDataSet.SetCampo($"qTrib_I14={item.QuantidadeTributavel.ToString("0.####").Replace(",", ".")}");
            NFeDataSet.SetCampo($"vUnTrib_I14a={item.ValorUnitarioDeTributacao.ToString("0.00########").Replace(",", ".")}");
            NFeDataSet.SetCampo($"indTot_I17b=1");
            // Freight, insurance, discount and other expenses are written only when positive, so
            // zero values leave the field absent.
            if (item.ValorFrete > 0.00M)
            {
                NFeDataSet.SetCampo($"vFrete_I15={item.ValorFrete.ToString("0.00").Replace(",", ".")}");
            }

            if (item.ValorSeguro > 0.00M)
            {
                NFeDataSet.SetCampo($"vSeg_I16={item.ValorSeguro.ToString("0.00").Replace(",", ".")}");
            }

            if (item.ValorDesconto > 0.00M)
            {
                NFeDataSet.SetCampo($"vDesc_I17={item.ValorDesconto.ToString("0.00").Replace(",", ".")}");
            }

            if (item.ValorOutrasDespesas > 0.00M)
            {
                NFeDataSet.SetCampo($"vOutro_I17a={item.ValorOutrasDespesas.ToString("0.00").Replace(",", ".")}");
            }

            NFeDataSet.SetCampo($"vTotTrib_M02={item.ValorDosTributos.ToString("0.00").Replace(",", ".")}");

            // Fuel group for items with an ANP code: indImport is 0 only for origin "0", the
            // consumption state is the client's for sales and the emitter's for returns, and the
            // origin-state group LA18 with 100% share is written only for sales.
            if (!string.IsNullOrWhiteSpace(item.ItemDeEstoque.InfoCombustivel?.CodigoAnp))
            {
                var indicadorDeImportacao = item.ItemDeEstoque.OrigemMercadoria == "0"
                    ? "0"
                    : "1";
                var ufDeDestino = nota.IsDevolucao ? nota.InscricaoEstadual.Endereco.Municipio.Estado.Sigla : nota.Cliente.Municipio.Estado.Sigla;
                var ufDeOrigem = !nota.IsDevolucao
                    ? nota.InscricaoEstadual.Endereco.Municipio.Estado.Id.ToString("00")
                    : nota.Cliente.Municipio.Estado.Id.ToString("00");
                NFeDataSet.SetCampo($"cProdANP_LA02={item.ItemDeEstoque.InfoCombustivel.CodigoAnp}");
                NFeDataSet.SetCampo($"descANP_LA03={item.ItemDeEstoque.InfoCombustivel.NomeAnp}");
                NFeDataSet.SetCampo($"UFCons_LA06={ufDeDestino}");
                if (!nota.IsDevolucao)
                {
                    NFeDataSet.IncluirParte("LA18");
                    NFeDataSet.SetCampo($"indImport_LA19={indicadorDeImportacao}");
                    NFeDataSet.SetCampo($"cUFOrig_LA20={ufDeOrigem}");
                    NFeDataSet.SetCampo("pOrig_LA21=100.00");
                    NFeDataSet.SalvarParte("LA18");
                }
            }
        }

        // Writes one DI group for this item's declaration, each field only when present, followed
        // by one nested ADI group per addition inside it.
        void carregaDeclaracaoDeImportacao(int i)
        {
            var di = declaracoesDeImportacao[i];
            NFeDataSet.IncluirParte("DI");
            if (di.nDI != null)
            {
                NFeDataSet.SetCampo($"nDI_I19={di.nDI}");
            }
            if (di.dDI != null)
            {
                NFeDataSet.SetCampo($"dDI_I20={di.dDI}");
            }
            if (di.xLocDesemb != null)
            {
                NFeDataSet.SetCampo($"xLocDesemb_I21={di.xLocDesemb}");
            }
            if (di.UFDesemb != null)
            {
                NFeDataSet.SetCampo($"UFDesemb_I22={di.UFDesemb}");
            }
            if (di.dDesemb != null)
            {
                NFeDataSet.SetCampo($"dDesemb_I23={di.dDesemb}");
            }
            if (di.tpViaTransp != null)
            {
                NFeDataSet.SetCampo($"tpViaTransp_I23a={di.tpViaTransp}");
            }
            if (di.vAFRMM != null)
            {
                NFeDataSet.SetCampo($"vAFRMM_I23b={di.vAFRMM}");
            }
            if (di.tpIntermedio != null)
            {
                NFeDataSet.SetCampo($"tpIntermedio_I23c={di.tpIntermedio}");
            }
            if (di.CNPJ != null)
            {
                NFeDataSet.SetCampo($"CNPJ_I23d={di.CNPJ}");
            }
            if (di.UFTerceiro != null)
            {
                NFeDataSet.SetCampo($"UFTerceiro_I23e={di.UFTerceiro}");
            }
            if (di.cExportador != null)
            {
                NFeDataSet.SetCampo($"cExportador_I24={di.cExportador}");
            }

            foreach (var adi in di.Adicoes)
            {
                NFeDataSet.IncluirParte("ADI");
                if (adi.nAdicao != null)
                {
                    NFeDataSet.SetCampo($"nAdicao_I26={adi.nAdicao}");
                }
                if (adi.nSeqAdic != null)
                {
                    NFeDataSet.SetCampo($"nSeqAdic_I27={adi.nSeqAdic}");
                }
                if (adi.cFabricante != null)
                {
                    NFeDataSet.SetCampo($"cFabricante_I28={adi.cFabricante}");
                }
                if (adi.vDescDI != null)
                {
                    NFeDataSet.SetCampo($"vDescDI_I29={adi.vDescDI}");
                }
                if (adi.nDraw != null)
                {
                    NFeDataSet.SetCampo($"nDraw_I29a={adi.nDraw}");
                }
                NFeDataSet.SalvarParte("ADI");
            }
            NFeDataSet.SalvarParte("DI");
        }

        // Origin is required for every item; it is written as stored on the stock item.
        void carregaOrigem(NotaFiscalDeSaidaBO.Item item)
        {
            if (item.ItemDeEstoque?.OrigemMercadoria == null)
            {
                throw new Exception($"Item {numeroDoItem} - {item.Especificacoes} sem origem da mercadoria!");
            }
            NFeDataSet.SetCampo($"orig_N11={item.ItemDeEstoque.OrigemMercadoria}");
        }

        // Regime normal and Simples with exception use CST, Simples Nacional uses CSOSN; any other
        // regime code writes no ICMS fields at all.
        void carregaICMS(NotaFiscalDeSaidaBO.Item item)
        {
            if (nota.Empresa.CodigoRegimeTributario == RegimeTributarioVO.RegimeNormal.Codigo || nota.Empresa.CodigoRegimeTributario == RegimeTributarioVO.SimplesNacionalComExcecao.Codigo)
            {
                carregaICMSRegimeNormal(item);
            }
            else if (nota.Empresa.CodigoRegimeTributario == RegimeTributarioVO.SimplesNacional.Codigo)
            {
                carregaICMSSimplesNacional(item);
            }
        }

        void carregaICMSRegimeNormal(NotaFiscalDeSaidaBO.Item item)
        {
            // A missing CST throws only under regime normal; under Simples with exception a null
            // CST writes an empty CST_N12 and matches no case below.
            if (item.CstIcms == null && nota.Empresa.CodigoRegimeTributario == RegimeTributarioVO.RegimeNormal.Codigo)
            {
                throw new Exception($"Item {numeroDoItem} - {item.Especificacoes} sem código de situação tributária do ICMS!");
            }
            NFeDataSet.SetCampo($"CST_N12={item.CstIcms}");

            switch (item.CstIcms)
            {
                case "00":
                    if (item.ModalidadeBcIcms == null)
                    {
                        throw new Exception($"Item {numeroDoItem} - {item.Especificacoes} sem modalidade de determinação da base de cálculo do ICMS!");
                    }
                    NFeDataSet.SetCampo($"modBC_N13={item.ModalidadeBcIcms}");
                    NFeDataSet.SetCampo($"vBC_N15={item.ValorBcIcms.ToString("0.00").Replace(",", ".")}");
                    NFeDataSet.SetCampo($"pICMS_N16={item.AliquotaIcms.ToString("0.00").Replace(",", ".")}");
                    NFeDataSet.SetCampo($"vICMS_N17={item.ValorIcmsDevido.ToString("0.00").Replace(",", ".")}");
                    break;
                // Monophasic ICMS is quantity times the ad rem rate rounded to cents, e.g. 1000
                // litres × 1.2345 gives 1234.50; a missing stock item gives rate 0.
                case "02":
                    var adRemIcms = item.ItemDeEstoque?.InfoCombustivel.AliquotaIcmsAdRem ?? 0;
                    var vIcms = decimal.Round(item.QuantidadeTributavel * adRemIcms, 2);
                    NFeDataSet.SetCampo($"qBCMono_N37a={item.QuantidadeTributavel.ToString("0.00").Replace(",", ".")}");
                    NFeDataSet.SetCampo($"adRemICMS_N38={adRemIcms.ToString("0.0000").Replace(",", ".")}");
                    NFeDataSet.SetCampo($"vICMSMono_N39={vIcms.ToString("0.00").Replace(",", ".")}");
                    break;
                case "10":
                    if (item.ModalidadeBcIcms == null)
                    {
                        throw new Exception($"Item {numeroDoItem} - {item.Especificacoes} sem modalidade de determinação da base de cálculo do ICMS!");
                    }
                    NFeDataSet.SetCampo($"modBC_N13={item.ModalidadeBcIcms}");
                    NFeDataSet.SetCampo($"vBC_N15={item.ValorBcIcms.ToString("0.00").Replace(",", ".")}");
                    NFeDataSet.SetCampo($"pICMS_N16={item.AliquotaIcms.ToString("0.00").Replace(",", ".")}");
                    NFeDataSet.SetCampo($"vICMS_N17={item.ValorIcmsDevido.ToString("0.00").Replace(",", ".")}");
                    if (item.ModalidadeBcIcmsSt == null)
                    {
                        throw new Exception($"Item {numeroDoItem} - {item.Especificacoes} sem modalidade de determinação da base de cálculo do ICMS ST!");
                    }

                    NFeDataSet.SetCampo($"modBCST_N18={item.ModalidadeBcIcmsSt}");
                    NFeDataSet.SetCampo($"vBCST_N21={item.ValorBcIcmsSt.ToString("0.00").Replace(",", ".")}");
                    NFeDataSet.SetCampo($"pICMSST_N22={item.AliquotaIcmsSt.ToString("0.00").Replace(",", ".")}");
                    NFeDataSet.SetCampo($"vICMSST_N23={item.ValorIcmsSt.ToString("0.00").Replace(",", ".")}");
                    // MVA is written only when the ST base modality is margin value added, and is
                    // derived from the two bases rather than stored on the item.
                    if (item.ModalidadeBcIcmsSt == ModalidadeBcIcmsStVO.MargemValorAgregado.Codigo)
                    {
                        var pMVAST = icmsService.CalculaPercentualDeMargemDeValorAgregado(item.ValorBcIcms, item.ValorBcIcmsSt);
                        NFeDataSet.SetCampo($"pMVAST_N19={pMVAST.ToString("0.00").Replace(",", ".")}");
                    }
                    break;
                case "20":
                    if (item.ModalidadeBcIcms == null)
                    {
                        throw new Exception($"Item {numeroDoItem} - {item.Especificacoes} sem modalidade de determinação da base de cálculo do ICMS!");
                    }
                    NFeDataSet.SetCampo($"modBC_N13={item.ModalidadeBcIcms}");
                    NFeDataSet.SetCampo($"pRedBC_N14={item.PercReducaoBcIcms.ToString("0.00").Replace(",", ".")}");
                    NFeDataSet.SetCampo($"vBC_N15={item.ValorBcIcms.ToString("0.00").Replace(",", ".")}");
                    NFeDataSet.SetCampo($"pICMS_N16={item.AliquotaIcms.ToString("0.00").Replace(",", ".")}");
                    NFeDataSet.SetCampo($"vICMS_N17={item.ValorIcmsDevido.ToString("0.00").Replace(",", ".")}");
                    // Exemption value and reason are written together only when the exempted value
                    // is nonzero.
                    if (item.ValorIcmsDesonerado != 0.00M)
                    {
                        NFeDataSet.SetCampo($"vICMSDESON_N28a={item.ValorIcmsDesonerado.ToString("0.00").Replace(",", ".")}");
                        NFeDataSet.SetCampo($"motDesICMS_N28={item.MotivoDesoneracaoIcms}");
                    }
                    break;
                case "30":
                    NFeDataSet.SetCampo($"modBCST_N18={item.ModalidadeBcIcmsSt}");
                    NFeDataSet.SetCampo($"vBCST_N21={item.ValorBcIcmsSt.ToString("0.00").Replace(",", ".")}");
                    NFeDataSet.SetCampo($"pICMSST_N22={item.AliquotaIcmsSt.ToString("0.00").Replace(",", ".")}");
                    NFeDataSet.SetCampo($"vICMSST_N23={item.ValorIcmsSt.ToString("0.00").Replace(",", ".")}");
                    if (item.ModalidadeBcIcmsSt != null && item.ModalidadeBcIcmsSt == ModalidadeBcIcmsStVO.MargemValorAgregado.Codigo)
                    {
                        var pMVAST = icmsService.CalculaPercentualDeMargemDeValorAgregado(item.ValorBcIcms, item.ValorBcIcmsSt);
                        NFeDataSet.SetCampo($"pMVAST_N19={pMVAST.ToString("0.00").Replace(",", ".")}");
                    }
                    if (item.MotivoDesoneracaoIcms != null)
                    {
                        NFeDataSet.SetCampo($"motDesICMS_N28={item.MotivoDesoneracaoIcms}");
                        NFeDataSet.SetCampo($"vICMSDESON_N28a={item.ValorIcmsDesonerado.ToString("0.00").Replace(",", ".")}");
                    }
                    break;
                case "40":
                    if (item.ValorIcmsDesonerado != 0.00M)
                    {
                        NFeDataSet.SetCampo($"vICMSDESON_N28a={item.ValorIcmsDesonerado.ToString("0.00").Replace(",", ".")}");
                        NFeDataSet.SetCampo($"motDesICMS_N28={item.MotivoDesoneracaoIcms}");
                    }
                    break;
                // Deferral: operation ICMS, deferral percentage, deferred value and the ICMS due
                // are all written from stored item values; modBC is optional here.
                case "51":
                    if (item.ModalidadeBcIcms != null)
                    {
                        NFeDataSet.SetCampo($"modBC_N13={item.ModalidadeBcIcms}");
                    }
                    NFeDataSet.SetCampo($"pRedBC_N14={item.PercReducaoBcIcms.ToString("0.00##").Replace(",", ".")}");
                    NFeDataSet.SetCampo($"vBC_N15={item.ValorBcIcms.ToString("0.00").Replace(",", ".")}");
                    NFeDataSet.SetCampo($"pICMS_N16={item.AliquotaIcms.ToString("0.00").Replace(",", ".")}");
                    NFeDataSet.SetCampo($"vICMSOp_N16a={item.ValorIcms.ToString("0.00").Replace(",", ".")}");
                    NFeDataSet.SetCampo($"pDif_N16b={item.PercDiferimentoIcms.ToString("0.00").Replace(",", ".")}");
                    NFeDataSet.SetCampo($"vICMSDif_N16c={item.ValorIcmsDiferido.ToString("0.00").Replace(",", ".")}");
                    NFeDataSet.SetCampo($"vICMS_N17={item.ValorIcmsDevido.ToString("0.00").Replace(",", ".")}");
                    break;
                // Effective reduction is the untaxed share over the base, e.g. total 100 and base
                // 80 give 20 / 80 × 100 = 25.00; a zero base gives 0.00. Retained ST and
                // substitute ICMS values are written as zero.
                case "60":
                    var vBCUFDest = item.ValorTotal - item.ValorBcIcms;
                    var pRedBCEfet = item.ValorBcIcms == 0.00M ? 0.00M : decimal.Round(vBCUFDest / item.ValorBcIcms * 100, 2);
                    NFeDataSet.SetCampo($"vBCSTRet_N26={item.ValorBcIcmsSt.ToString("0.00").Replace(",", ".")}");
                    NFeDataSet.SetCampo($"pST_N26a={item.AliquotaIcmsSt.ToString("0.00").Replace(",", ".")}");
                    NFeDataSet.SetCampo($"vICMSSubstituto_N26b={0.ToString("0.00").Replace(",", ".")}");
                    NFeDataSet.SetCampo($"pRedBCEfet_N34={pRedBCEfet.ToString("0.00").Replace(",", ".")}");
                    NFeDataSet.SetCampo($"vICMSSTRet_N27={0.ToString("0.00").Replace(",", ".")}");
                    NFeDataSet.SetCampo($"vBCEfet_N35={item.ValorBcIcms.ToString("0.00").Replace(",", ".")}");
                    NFeDataSet.SetCampo($"pICMSEfet_N36={item.AliquotaIcms.ToString("0.00").Replace(",", ".")}");
                    NFeDataSet.SetCampo($"vICMSEfet_N37={item.ValorIcmsDevido.ToString("0.00").Replace(",", ".")}");
                    break;
                // Same ad rem calculation as CST 02, written into the retained monophasic fields;
                // a null fuel info here gives rate 0.
                case "61":
                    var adRemIcmsMono = item.ItemDeEstoque?.InfoCombustivel?.AliquotaIcmsAdRem ?? 0;
                    var vIcmsMono = decimal.Round(item.QuantidadeTributavel * adRemIcmsMono, 2);
                    NFeDataSet.SetCampo($"qBCMonoRet_N43a={item.QuantidadeTributavel.ToString("0.00").Replace(",", ".")}");
                    NFeDataSet.SetCampo($"adRemICMSRet_N44={adRemIcmsMono.ToString("0.0000").Replace(",", ".")}");
                    NFeDataSet.SetCampo($"vICMSMonoRet_N45={vIcmsMono.ToString("0.00").Replace(",", ".")}");
                    break;
                // Same reduction formula as CST 60 but rounded to whole units, e.g. total 100 and
                // base 75 give 33.33… rounded to 33, written "33.00".
                case "70":
                    vBCUFDest = item.ValorTotal - item.ValorBcIcms;
                    pRedBCEfet = item.ValorBcIcms == 0.00M ? 0.00M : decimal.Round(vBCUFDest / item.ValorBcIcms * 100);
                    if (item.ModalidadeBcIcms != null)
                    {
                        NFeDataSet.SetCampo($"modBC_N13={item.ModalidadeBcIcms}");
                    }
                    NFeDataSet.SetCampo($"modBC_N13={item.ModalidadeBcIcms}");
                    NFeDataSet.SetCampo($"pRedBC_N14={pRedBCEfet.ToString("0.00").Replace(",", ".")}");
                    NFeDataSet.SetCampo($"vBC_N15={item.ValorBcIcms.ToString("0.00").Replace(",", ".")}");
                    NFeDataSet.SetCampo($"pICMS_N16={item.AliquotaIcms.ToString("0.00").Replace(",", ".")}");
                    NFeDataSet.SetCampo($"vICMS_N17={item.ValorIcmsDevido.ToString("0.00").Replace(",", ".")}");
                    if (item.ModalidadeBcIcmsSt == null)
                    {
                        throw new Exception($"Item {numeroDoItem} - {item.Especificacoes} sem modalidade de determinação da base de cálculo do ICMS ST!");
                    }
                    NFeDataSet.SetCampo($"modBCST_N18={item.ModalidadeBcIcmsSt}");
                    NFeDataSet.SetCampo($"vBCST_N21={item.ValorBcIcmsSt.ToString("0.00").Replace(",", ".")}");
                    NFeDataSet.SetCampo($"pICMSST_N22={item.AliquotaIcmsSt.ToString("0.00").Replace(",", ".")}");
                    NFeDataSet.SetCampo($"vICMSST_N23={item.ValorIcmsSt.ToString("0.00").Replace(",", ".")}");
                    if (item.ModalidadeBcIcmsSt != null && item.ModalidadeBcIcmsSt == ModalidadeBcIcmsStVO.MargemValorAgregado.Codigo)
                    {
                        var pMVAST = icmsService.CalculaPercentualDeMargemDeValorAgregado(item.ValorBcIcms, item.ValorBcIcmsSt);
                        NFeDataSet.SetCampo($"pMVAST_N19={pMVAST.ToString("0.00").Replace(",", ".")}");
                    }
                    if (!string.IsNullOrWhiteSpace(item.MotivoDesoneracaoIcms))
                    {
                        NFeDataSet.SetCampo($"vICMSDESON_N28a={item.ValorIcmsDesonerado.ToString("0.00").Replace(",", ".")}");
                        NFeDataSet.SetCampo($"motDesICMS_N28={item.MotivoDesoneracaoIcms}");
                    }
                    break;
                // ST fields are added only when the item's ST value is positive; ICMS modality is
                // still mandatory.
                case "90":
                    if (item.ModalidadeBcIcms == null)
                    {
                        throw new Exception($"Item {numeroDoItem} - {item.Especificacoes} sem modalidade de determinação da base de cálculo do ICMS!");
                    }
                    NFeDataSet.SetCampo($"modBC_N13={item.ModalidadeBcIcms}");
                    NFeDataSet.SetCampo($"vBC_N15={item.ValorBcIcms.ToString("0.00").Replace(",", ".")}");
                    NFeDataSet.SetCampo($"pICMS_N16={item.AliquotaIcms.ToString("0.00").Replace(",", ".")}");
                    NFeDataSet.SetCampo($"vICMS_N17={item.ValorIcmsDevido.ToString("0.00").Replace(",", ".")}");
                    if (item.ValorIcmsSt > 0.00M)
                    {
                        NFeDataSet.SetCampo($"modBCST_N18={item.ModalidadeBcIcmsSt}");
                        NFeDataSet.SetCampo($"vBCST_N21={item.ValorBcIcmsSt.ToString("0.00").Replace(",", ".")}");
                        NFeDataSet.SetCampo($"pICMSST_N22={item.AliquotaIcmsSt.ToString("0.00").Replace(",", ".")}");
                        NFeDataSet.SetCampo($"vICMSST_N23={item.ValorIcmsSt.ToString("0.00").Replace(",", ".")}");
                        if (item.ModalidadeBcIcmsSt != null && item.ModalidadeBcIcmsSt == ModalidadeBcIcmsStVO.MargemValorAgregado.Codigo)
                        {
                            var pMVAST = icmsService.CalculaPercentualDeMargemDeValorAgregado(item.ValorBcIcms, item.ValorBcIcmsSt);
                            NFeDataSet.SetCampo($"pMVAST_N19={pMVAST.ToString("0.00").Replace(",", ".")}");
                        }
                    }
                    break;
            }
        }

        // Only CSOSN 101, 201, 500 and 900 add fields; any other CSOSN writes just the code. Cases
        // 101, 201 and 500 write fixed zeros, and 900 writes the full ICMS and ST groups from the
        // item.
        void carregaICMSSimplesNacional(NotaFiscalDeSaidaBO.Item item)
        {
            NFeDataSet.SetCampo($"CSOSN_N12a={item.Csosn}");

            switch (item.Csosn)
            {
                case "101": // Tributada pelo Simples Nacional com permissão de crédito
                    NFeDataSet.SetCampo($"pCredSN_N29=0");
                    NFeDataSet.SetCampo($"vCredICMSSN_N30=0");
                    break;
                case "201":
                    NFeDataSet.SetCampo($"modBCST_N18=0");
                    NFeDataSet.SetCampo($"pMVAST_N19=0");
                    NFeDataSet.SetCampo($"pRedBCST_N20=0");
                    NFeDataSet.SetCampo($"vBCST_N21=0");
                    NFeDataSet.SetCampo($"pICMSST_N22=0");
                    NFeDataSet.SetCampo($"vICMSST_N23=0");
                    break;
                case "500": // ICMS cobrado anteriormente por substituição tributária (substituído) ou por antecipação
                    NFeDataSet.SetCampo($"vBCSTRet_N26=0.00");
                    NFeDataSet.SetCampo($"pST_N26a=0.00");
                    NFeDataSet.SetCampo($"vICMSSubstituto_N26b=0.00");
                    NFeDataSet.SetCampo($"vICMSSTRet_N27=0.00");
                    break;
                case "900": // outros
                    NFeDataSet.SetCampo($"modBC_N13={item.ModalidadeBcIcms}");
                    NFeDataSet.SetCampo($"pRedBC_N14={item.PercReducaoBcIcms.ToString("0.00").Replace(",", ".")}");
                    NFeDataSet.SetCampo($"vBC_N15={item.ValorBcIcms.ToString("0.00").Replace(",", ".")}");
                    NFeDataSet.SetCampo($"pICMS_N16={item.AliquotaIcms.ToString("0.00").Replace(",", ".")}");
                    NFeDataSet.SetCampo($"vICMS_N17={item.ValorIcmsDevido.ToString("0.00").Replace(",", ".")}");
                    if (item.ModalidadeBcIcmsSt == null)
                    {
                        throw new Exception($"Item {numeroDoItem} - {item.Especificacoes} sem modalidade de determinação da base de cálculo do ICMS ST!");
                    }
                    NFeDataSet.SetCampo($"modBCST_N18={item.ModalidadeBcIcmsSt}");
                    NFeDataSet.SetCampo($"vBCST_N21={item.ValorBcIcmsSt.ToString("0.00").Replace(",", ".")}");
                    NFeDataSet.SetCampo($"pICMSST_N22={item.AliquotaIcmsSt.ToString("0.00").Replace(",", ".")}");
                    NFeDataSet.SetCampo($"vICMSST_N23={item.ValorIcmsSt.ToString("0.00").Replace(",", ".")}");
                    if (item.ModalidadeBcIcmsSt != null && item.ModalidadeBcIcmsSt == ModalidadeBcIcmsStVO.MargemValorAgregado.Codigo)
                    {
                        var pMVAST = icmsService.CalculaPercentualDeMargemDeValorAgregado(item.ValorBcIcms, item.ValorBcIcmsSt);
                        NFeDataSet.SetCampo($"pMVAST_N19={pMVAST.ToString("0.00").Replace(",", ".")}");
                    }
                    break;
            }
        }

        // IPI group is written only when both CST and enquadramento code are present; the base is
        // always the item total.
        void carregaIPI(NotaFiscalDeSaidaBO.Item item)
        {
            if (!gravaIpiTributado(item))
                return;

            NFeDataSet.SetCampo($"cEnq_O06={item.CEnqIpi}");
            NFeDataSet.SetCampo($"CST_O09={item.CstIpi}");
            NFeDataSet.SetCampo($"vBC_O10={item.ValorTotal.ToString("0.00").Replace(",", ".")}");
            NFeDataSet.SetCampo($"pIPI_O13={item.AliquotaIpi.ToString("0.0000").Replace(",", ".")}");
            NFeDataSet.SetCampo($"vIPI_O14={item.ValorIpi.ToString("0.00").Replace(",", ".")}");
        }

        // Return items whose IPI is not written as a taxed IPI group report it in an UA group
        // instead, with the share of the original item returned.
        void carregaDevolucaoDeIpi(NotaFiscalDeSaidaBO.Item item)
        {
            if (!ehItemDeDevolucaoDeIpi(item))
                return;

            NFeDataSet.IncluirParte("UA");
            NFeDataSet.SetCampo($"pDevol_UA02={percentualDeDevolucaoDoItem(item).ToString("0.00").Replace(",", ".")}");
            NFeDataSet.SetCampo($"vIPIDevol_UA04={item.ValorIpi.ToString("0.00").Replace(",", ".")}");
            NFeDataSet.SalvarParte("UA");
        }

        // Each item's IPI ends up either in the IPI group or in IPIDevol, never both, and
        // carregaTotal splits vIPI and vIPIDevol with this same test.
        bool ehItemDeDevolucaoDeIpi(NotaFiscalDeSaidaBO.Item item)
        {
            return nota.IsDevolucao && item.ValorIpi != 0 && !gravaIpiTributado(item);
        }

        // IPIDevol guarda o percentual do item na devolução em relação ao item equivalente da nota de entrada.
        decimal percentualDeDevolucaoDoItem(NotaFiscalDeSaidaBO.Item item)
        {
            if (!numerosDosItensReferenciados.TryGetValue(item, out var numeroDoItemReferenciado))
            {
                // Without a matched original item the whole IPI is treated as returned.
                return 100.00M;
            }

            // Item numbers from the matcher are 1-based list positions, hence the minus one; e.g.
            // returning 3 of an original 8 gives 37.50, and 10 of 8 is capped at 100.00.
            var quantidadeReferenciada = itensDaNotaOriginal[numeroDoItemReferenciado - 1].Quantidade;

            if (quantidadeReferenciada == 0)
            {
                return 100.00M;
            }

            return Math.Min(decimal.Round(item.Quantidade / quantidadeReferenciada * 100.00M, 2), 100.00M);
        }

        // Writes the import tax fields of the same declaration used for this item's DI group,
        // skipping absent values.
        void carregaImpostoDeImportacao(int i)
        {
            var di = declaracoesDeImportacao[i];
            if (di.Imposto.vBC != null)
            {
                NFeDataSet.SetCampo($"vBC_P02={di.Imposto.vBC}");
            }
            if (di.Imposto.vDespAdu != null)
            {
                NFeDataSet.SetCampo($"vDespAdu_P03={di.Imposto.vDespAdu}");
            }
            if (di.Imposto.vII != null)
            {
                NFeDataSet.SetCampo($"vII_P04={di.Imposto.vII}");
            }
            if (di.Imposto.vIOF != null)
            {
                NFeDataSet.SetCampo($"vIOF_P05={di.Imposto.vIOF}");
            }
        }

        // A missing PIS CST throws. CST 01/02 and any unlisted code write base, rate and value; 03
        // writes a per-unit rate; 04 to 09 write only the CST.
        void carregaPis(NotaFiscalDeSaidaBO.Item item)
        {
            if (item.CstPis == null)
            {
                throw new Exception($"Item {numeroDoItem} - {item.Especificacoes} sem código de situação tributária do PIS!");
            }
            switch (item.CstPis)
            {
                case "01":
                case "02":
                    NFeDataSet.SetCampo($"CST_Q06={item.CstPis}");
                    NFeDataSet.SetCampo($"vBC_Q07={item.ValorBcPis.ToString("0.00").Replace(",", ".")}");
                    NFeDataSet.SetCampo($"pPIS_Q08={item.AliquotaPis.ToString("0.00").Replace(",", ".")}");
                    NFeDataSet.SetCampo($"vPIS_Q09={item.ValorPis.ToString("0.00").Replace(",", ".")}");
                    break;
                case "03":
                    // Per-unit rate is the PIS value over quantity, rounded to 4 places, e.g.
                    // 12.30 / 10 = 1.2300, written "1.23"; zero quantity gives 0.
                    var aliqProd = item.Quantidade == 0.00M ? 0.00M : decimal.Round(item.ValorPis / item.Quantidade, 4);
                    NFeDataSet.SetCampo($"CST_Q06={item.CstPis}");
                    NFeDataSet.SetCampo($"qBCProd_Q10={item.Quantidade.ToString("0.####").Replace(",", ".")}");
                    NFeDataSet.SetCampo($"vAliqProd_Q11={aliqProd.ToString("0.00").Replace(",", ".")}");
                    NFeDataSet.SetCampo($"vPIS_Q09={item.ValorPis.ToString("0.00").Replace(",", ".")}");
                    break;
                case "04":
                case "05":
                case "06":
                case "07":
                case "08":
                case "09":
                    NFeDataSet.SetCampo($"CST_Q06={item.CstPis}");
                    break;
                default:
                    NFeDataSet.SetCampo($"CST_Q06={item.CstPis}");
                    NFeDataSet.SetCampo($"vBC_Q07={item.ValorBcPis.ToString("0.00").Replace(",", ".")}");
                    NFeDataSet.SetCampo($"pPIS_Q08={item.AliquotaPis.ToString("0.00").Replace(",", ".")}");
                    NFeDataSet.SetCampo($"vPIS_Q09={item.ValorPis.ToString("0.00").Replace(",", ".")}");
                    break;
            }
        }

        // PIS ST fields are written only for a nonzero ST value.
        void carregaPisSt(NotaFiscalDeSaidaBO.Item item)
        {
            if (item.ValorPisSt == 0.00M)
            {
                return;
            }

            NFeDataSet.SetCampo($"vBC_R02={item.ValorBcPisSt.ToString("0.00").Replace(",", ".")}");
            NFeDataSet.SetCampo($"pPIS_R03={item.AliquotaPisSt.ToString("0.00").Replace(",", ".")}");
            NFeDataSet.SetCampo($"vPIS_R06={item.ValorPisSt.ToString("0.00").Replace(",", ".")}");
        }

        // Same CST split as PIS, using the COFINS values; a missing COFINS CST throws.
        void carregaCofins(NotaFiscalDeSaidaBO.Item item)
        {
            if (item.CstCofins == null)
            {
                throw new Exception($"Item {numeroDoItem} - {item.Especificacoes} sem código de situação tributária da COFINS!");
            }
            switch (item.CstCofins)
            {
                case "01":
                case "02":
                    NFeDataSet.SetCampo($"CST_S06={item.CstCofins}");
                    NFeDataSet.SetCampo($"vBC_S07={item.ValorBcCofins.ToString("0.00").Replace(",", ".")}");
                    NFeDataSet.SetCampo($"pCOFINS_S08={item.AliquotaCofins.ToString("0.00").Replace(",", ".")}");
                    NFeDataSet.SetCampo($"vCOFINS_S11={item.ValorCofins.ToString("0.00").Replace(",", ".")}");
                    break;
                case "03":
                    // Example: 7.50 over 3 units gives 2.5000, written "2.5" because this rate
                    // uses the "0.####" format.
                    var aliqProd = item.Quantidade == 0.00M ? 0.00M : decimal.Round(item.ValorCofins / item.Quantidade, 4);
                    NFeDataSet.SetCampo($"CST_S06={item.CstCofins}");
                    NFeDataSet.SetCampo($"qBCProd_S09={item.Quantidade.ToString("0.####").Replace(",", ".")}");
                    NFeDataSet.SetCampo($"vAliqProd_S10={aliqProd.ToString("0.####").Replace(",", ".")}");
                    NFeDataSet.SetCampo($"vCOFINS_S11={item.ValorCofins.ToString("0.00").Replace(",", ".")}");
                    break;
                case "04":
                case "05":
                case "06":
                case "07":
                case "08":
                case "09":
                    NFeDataSet.SetCampo($"CST_S06={item.CstCofins}");
                    break;
                default:
                    NFeDataSet.SetCampo($"CST_S06={item.CstCofins}");
                    NFeDataSet.SetCampo($"vBC_S07={item.ValorBcCofins.ToString("0.00").Replace(",", ".")}");
                    NFeDataSet.SetCampo($"pCOFINS_S08={item.AliquotaCofins.ToString("0.00").Replace(",", ".")}");
                    NFeDataSet.SetCampo($"vCOFINS_S11={item.ValorCofins.ToString("0.00").Replace(",", ".")}");
                    break;
            }
        }

        // COFINS ST fields are written only for a nonzero ST value.
        void carregaCofinsSt(NotaFiscalDeSaidaBO.Item item)
        {
            if (item.ValorCofinsSt == 0.00M)
            {
                return;
            }

            NFeDataSet.SetCampo($"vBC_T02={item.ValorBcCofinsSt.ToString("0.00").Replace(",", ".")}");
            NFeDataSet.SetCampo($"pCOFINS_T03={item.AliquotaCofinsSt.ToString("0.00").Replace(",", ".")}");
            NFeDataSet.SetCampo($"vCOFINS_T06={item.ValorCofinsSt.ToString("0.00").Replace(",", ".")}");
        }

        // Writes the destination-state ICMS group only for interstate notes (states differ) from
        // companies outside Simples Nacional, to final consumers (value 1) who are not IE
        // taxpayers; FCP is zero and the partition share is fixed at 100.
        void carregaIcmsUfDestino(NotaFiscalDeSaidaBO.Item item)
        {
            var cfop = nota.Cliente.Municipio.Estado.Sigla != nota.InscricaoEstadual.Endereco.Municipio.Estado.Sigla;
            var empresaSimplesNacional = nota.Empresa.CodigoRegimeTributario == RegimeTributarioVO.SimplesNacional.Codigo;
            if (cfop && !empresaSimplesNacional)
            {
                // Apenas em venda interestadual
                if (nota.IsConsumidorFinal.HasValue)
                {
                    if (nota.IsConsumidorFinal.Value == 1 && nota.Cliente.IsNaoContribuinteInscricaoEstadual)
                    {
                        NFeDataSet.SetCampo($"vBCUFDest_NA03={item.ValorBcIcmsUfDestino.ToString("0.00").Replace(",", ".")}");
                        NFeDataSet.SetCampo($"vBCFCPUFDest_NA04={0.00.ToString("0.00").Replace(",", ".")}");
                        NFeDataSet.SetCampo($"pFCPUFDest_NA05={0.00.ToString("0.00").Replace(",", ".")}");
                        NFeDataSet.SetCampo($"pICMSUFDest_NA07={item.AliquotaIcmsUfDestino.ToString("0.00").Replace(",", ".")}");
                        NFeDataSet.SetCampo($"pICMSInter_NA09={item.AliquotaIcmsInterestadual.ToString("0.00").Replace(",", ".")}");
                        NFeDataSet.SetCampo($"pICMSInterPart_NA11={"100.00"}");
                        NFeDataSet.SetCampo($"vFCPUFDest_NA13={0.00.ToString("0.00").Replace(",", ".")}");
                        NFeDataSet.SetCampo($"vICMSUFDest_NA15={item.ValorIcmsUfDestino.ToString("0.00").Replace(",", ".")}");
                        NFeDataSet.SetCampo($"vICMSUFRemet_NA17={0.00.ToString("0.00").Replace(",", ".")}");
                    }
                }
            }
        }

        // The whole IBS/CBS group depends on the system parameter and on the item having IBS/CBS
        // data; when either is missing, nothing is written for the item.
        void carregaIbsCbs(NotaFiscalDeSaidaBO.Item item)
        {
            if (!repositorio.ParametrosDeSistema.ValorDeParametroAsBool("IBS_CBS_HABILITADO_NFE"))
            {
                return;
            }

            if (item.IbsCbs == null)
            {
                return;
            }

            // CST and classification are always written once the group applies, even when the
            // situation is not a taxed IBS/CBS one.
            NFeDataSet.SetCampo($"CST_UB13={item.IbsCbs.SituacaoTributaria.Cst}");
            NFeDataSet.SetCampo($"cClassTrib_UB14={item.IbsCbs.ClasseTributaria.Codigo}");

            // Rate and value fields are written one by one when present, but VIBS is read through
            // .Value without a check, so it must be set whenever the situation is taxed IBS/CBS.
            if ((item.IbsCbs != null) && (item.IbsCbs.SituacaoTributaria.IsIBSCBS))
            {
                if (item.IbsCbs.VBC.HasValue)
                {
                    NFeDataSet.SetCampo($"vBC_UB16={item.IbsCbs.VBC.Value.ToString("0.00").Replace(",", ".")}");
                }

                if (item.IbsCbs.PIBSUF.HasValue)
                {
                    NFeDataSet.SetCampo($"pIBSUF_UB18={item.IbsCbs.PIBSUF.Value.ToString("0.0000").Replace(",", ".")}");
                }

                if (item.IbsCbs.PDifIBSUF.HasValue)
                {
                    NFeDataSet.SetCampo($"pDif_UB22={item.IbsCbs.PDifIBSUF.Value.ToString("0.0000").Replace(",", ".")}");
                }

                if (item.IbsCbs.VDifIBSUF.HasValue)
                {
                    NFeDataSet.SetCampo($"vDif_UB23={item.IbsCbs.VDifIBSUF.Value.ToString("0.00").Replace(",", ".")}");
                }

                if (item.IbsCbs.VDevTribIBSUF.HasValue)
                {
                    NFeDataSet.SetCampo($"vDevTrib_UB25={item.IbsCbs.VDevTribIBSUF.Value.ToString("0.00").Replace(",", ".")}");
                }

                if (item.IbsCbs.PRedAliqIBSUF.HasValue)
                {
                    NFeDataSet.SetCampo($"pRedAliq_UB27={item.IbsCbs.PRedAliqIBSUF.Value.ToString("0.0000").Replace(",", ".")}");
                }

                if (item.IbsCbs.PAliqEfetIBSUF.HasValue)
                {
                    NFeDataSet.SetCampo($"pAliqEfet_UB28={item.IbsCbs.PAliqEfetIBSUF.Value.ToString("0.0000").Replace(",", ".")}");
                }

                if (item.IbsCbs.VIBSUF.HasValue)
                {
                    NFeDataSet.SetCampo($"vIBSUF_UB35={item.IbsCbs.VIBSUF.Value.ToString("0.00").Replace(",", ".")}");
                }

                if (item.IbsCbs.PIBSMun.HasValue)
                {
                    NFeDataSet.SetCampo($"pIBSMun_UB37={item.IbsCbs.PIBSMun.Value.ToString("0.0000").Replace(",", ".")}");
                }

                if (item.IbsCbs.PDifIBSMun.HasValue)
                {
                    NFeDataSet.SetCampo($"pDif_UB41={item.IbsCbs.PDifIBSMun.Value.ToString("0.0000").Replace(",", ".")}");
                }

                if (item.IbsCbs.VDifIBSMun.HasValue)
                {
                    NFeDataSet.SetCampo($"vDif_UB42={item.IbsCbs.VDifIBSMun.Value.ToString("0.00").Replace(",", ".")}");
                }

                if (item.IbsCbs.VDevTribIBSMun.HasValue)
                {
                    NFeDataSet.SetCampo($"vDevTrib_UB44={item.IbsCbs.VDevTribIBSMun.Value.ToString("0.00").Replace(",", ".")}");
                }

                if (item.IbsCbs.PRedAliqIBSMun.HasValue)
                {
                    NFeDataSet.SetCampo($"pRedAliq_UB46={item.IbsCbs.PRedAliqIBSMun.Value.ToString("0.0000").Replace(",", ".")}");
                }

                if (item.IbsCbs.PAliqEfetIBSMun.HasValue)
                {
                    NFeDataSet.SetCampo($"pAliqEfet_UB47={item.IbsCbs.PAliqEfetIBSMun.Value.ToString("0.0000").Replace(",", ".")}");
                }

                if (item.IbsCbs.VIBSMun.HasValue)
                {
                    NFeDataSet.SetCampo($"vIBSMun_UB54={item.IbsCbs.VIBSMun.Value.ToString("0.00").Replace(",", ".")}");
                }

                NFeDataSet.SetCampo($"vIBS_UB54a={item.IbsCbs.VIBS.Value.ToString("0.00").Replace(",", ".")}");

                if (item.IbsCbs.PCBS.HasValue)
                {
                    NFeDataSet.SetCampo($"pCBS_UB56={item.IbsCbs.PCBS.Value.ToString("0.0000").Replace(",", ".")}");
                }

                if (item.IbsCbs.PDifCBS.HasValue)
                {
                    NFeDataSet.SetCampo($"pDif_UB60={item.IbsCbs.PDifCBS.Value.ToString("0.0000").Replace(",", ".")}");
                }

                if (item.IbsCbs.VDifCBS.HasValue)
                {
                    NFeDataSet.SetCampo($"vDif_UB61={item.IbsCbs.VDifCBS.Value.ToString("0.00").Replace(",", ".")}");
                }

                if (item.IbsCbs.VDevTribCBS.HasValue)
                {
                    NFeDataSet.SetCampo($"vDevTrib_UB63={item.IbsCbs.VDevTribCBS.Value.ToString("0.00").Replace(",", ".")}");
                }

                if (item.IbsCbs.PRedAliqCBS.HasValue)
                {
                    NFeDataSet.SetCampo($"pRedAliq_UB65={item.IbsCbs.PRedAliqCBS.Value.ToString("0.0000").Replace(",", ".")}");
                }

                if (item.IbsCbs.PAliqEfetCBS.HasValue)
                {
                    NFeDataSet.SetCampo($"pAliqEfet_UB66={item.IbsCbs.PAliqEfetCBS.Value.ToString("0.0000").Replace(",", ".")}");
                }

                if (item.IbsCbs.VCBS.HasValue)
                {
                    NFeDataSet.SetCampo($"vCBS_UB67={item.IbsCbs.VCBS.Value.ToString("0.00").Replace(",", ".")}");
                }

                // Regular-taxation fields require all six regular rates and values to be set,
                // since each is read through .Value; CST and classification are reloaded from the
                // repository by id.
                if (item.IbsCbs.ClasseTributariaRegular != null)
                {
                    var cstRegular = item.IbsCbs.SituacaoTributariaRegular == null ? null : repositorio.SituacoesTributarias.ConsultaSituacaoTributaria(item.IbsCbs.SituacaoTributariaRegular.Id);
                    var cClassTribRegular = item.IbsCbs.ClasseTributariaRegular == null ? null : repositorio.ClassesTributarias.ConsultaClasseTributaria(item.IbsCbs.ClasseTributariaRegular.Id);
                    NFeDataSet.SetCampo($"CSTReg_UB69={cstRegular?.Cst}");
                    NFeDataSet.SetCampo($"cClassTribReg_UB70={cClassTribRegular?.Codigo}");
                    NFeDataSet.SetCampo($"pAliqEfetRegIBSUF_UB71={item.IbsCbs.PAliqEfetRegIBSUF.Value.ToString("0.00").Replace(",", ".")}");
                    NFeDataSet.SetCampo($"vTribRegIBSUF_UB72={item.IbsCbs.VTribRegIBSUF.Value.ToString("0.00").Replace(",", ".")}");
                    NFeDataSet.SetCampo($"pAliqEfetRegIBSMun_UB72a={item.IbsCbs.PAliqEfetRegIBSMun.Value.ToString("0.00").Replace(",", ".")}");
                    NFeDataSet.SetCampo($"vTribRegIBSMun_UB72b={item.IbsCbs.VTribRegIBSMun.Value.ToString("0.00").Replace(",", ".")}");
                    NFeDataSet.SetCampo($"pAliqEfetRegCBS_UB72c={item.IbsCbs.PAliqEfetRegCBS.Value.ToString("0.00").Replace(",", ".")}");
                    NFeDataSet.SetCampo($"vTribRegCBS_UB72d={item.IbsCbs.VTribRegCBS.Value.ToString("0.00").Replace(",", ".")}");
                }
            }

            // Presumed credit: IBS and CBS parts are each written only when their percentage
            // exists; their values default to 0 when unset.
            if (item.IbsCbs.CCredPres != null)
            {
                if (item.IbsCbs.VBCCredPres.HasValue)
                {
                    NFeDataSet.SetCampo($"vBCCredPres_UB121={item.IbsCbs.VBCCredPres.Value.ToString("0.00").Replace(",", ".")}");
                }

                if (item.IbsCbs.CCredPres != null)
                {
                    NFeDataSet.SetCampo($"cCredPres_UB122={item.IbsCbs.CCredPres}");
                }

                if (item.IbsCbs.PCredPresIBS.HasValue)
                {
                    NFeDataSet.SetCampo($"pCredPres_UB124={item.IbsCbs.PCredPresIBS.GetValueOrDefault().ToString("0.0000").Replace(",", ".")}");
                    NFeDataSet.SetCampo($"vCredPres_UB125={item.IbsCbs.VCredPresIBS.GetValueOrDefault().ToString("0.00").Replace(",", ".")}");
                    NFeDataSet.SetCampo($"vCredPresCondSus_UB126={item.IbsCbs.VCredPresCondSusIBS.GetValueOrDefault().ToString("0.00").Replace(",", ".")}");
                }

                if (item.IbsCbs.PCredPresCBS.HasValue)
                {
                    NFeDataSet.SetCampo($"pCredPres_UB128={item.IbsCbs.PCredPresCBS.GetValueOrDefault().ToString("0.0000").Replace(",", ".")}");
                    NFeDataSet.SetCampo($"vCredPres_UB129={item.IbsCbs.VCredPresCBS.GetValueOrDefault().ToString("0.00").Replace(",", ".")}");
                    NFeDataSet.SetCampo($"vCredPresCondSus_UB130={item.IbsCbs.VCredPresCondSusCBS.GetValueOrDefault().ToString("0.00").Replace(",", ".")}");
                }
            }

            // Each monophasic block is triggered by its quantity field, and all rates and values
            // of that block must then be set.
            if (item.IbsCbs.QBcMonofasia.HasValue)
            {
                NFeDataSet.SetCampo($"qBCMono_UB85={item.IbsCbs.QBcMonofasia.Value.ToString("0.0000").Replace(",", ".")}");
                NFeDataSet.SetCampo($"adRemIBS_UB86={item.IbsCbs.AliquotaAdRemIbs.Value.ToString("0.0000").Replace(",", ".")}");
                NFeDataSet.SetCampo($"adRemCBS_UB87={item.IbsCbs.AliquotaAdRemCbs.Value.ToString("0.0000").Replace(",", ".")}");
                NFeDataSet.SetCampo($"vIBSMono_UB88={item.IbsCbs.ValorIbsMonofasico.Value.ToString("0.00").Replace(",", ".")}");
                NFeDataSet.SetCampo($"vCBSMono_UB89={item.IbsCbs.ValorCbsMonofasica.Value.ToString("0.00").Replace(",", ".")}");
            }

            if (item.IbsCbs.QBcMonofasiaRetencao.HasValue)
            {
                NFeDataSet.SetCampo($"qBCMonoReten_UB91={item.IbsCbs.QBcMonofasiaRetencao.Value.ToString("0.0000").Replace(",", ".")}");
                NFeDataSet.SetCampo($"adRemIBSReten_UB92={item.IbsCbs.AliquotaAdRemIbsRetencao.Value.ToString("0.0000").Replace(",", ".")}");
                NFeDataSet.SetCampo($"vIBSMonoReten_UB93={item.IbsCbs.ValorIbsMonofasicoRetencao.Value.ToString("0.00").Replace(",", ".")}");
                NFeDataSet.SetCampo($"adRemCBSReten_UB93a={item.IbsCbs.AliquotaAdRemCbsRetencao.Value.ToString("0.0000").Replace(",", ".")}");
                NFeDataSet.SetCampo($"vCBSMonoReten_UB93b={item.IbsCbs.ValorCbsMonofasicaRetencao.Value.ToString("0.00").Replace(",", ".")}");
            }

            if (item.IbsCbs.QBcMonofasiaRetida.HasValue)
            {
                NFeDataSet.SetCampo($"qBCMonoRet_UB95={item.IbsCbs.QBcMonofasiaRetida.Value.ToString("0.0000").Replace(",", ".")}");
                NFeDataSet.SetCampo($"adRemIBSRet_UB96={item.IbsCbs.AliquotaAdRemIbsRetida.Value.ToString("0.0000").Replace(",", ".")}");
                NFeDataSet.SetCampo($"vIBSMonoRet_UB97={item.IbsCbs.ValorIbsMonofasicoRetido.Value.ToString("0.00").Replace(",", ".")}");
                NFeDataSet.SetCampo($"adRemCBSRet_UB98={item.IbsCbs.AliquotaAdRemCbsRetida.Value.ToString("0.0000").Replace(",", ".")}");
                NFeDataSet.SetCampo($"vCBSMonoRet_UB98a={item.IbsCbs.ValorCbsMonofasicaRetida.Value.ToString("0.00").Replace(",", ".")}");
            }

            if (item.IbsCbs.PercDiferimentoIbsMonofasia.HasValue)
            {
                NFeDataSet.SetCampo($"pDifIBS_UB100={item.IbsCbs.PercDiferimentoIbsMonofasia.Value.ToString("0.0000").Replace(",", ".")}");
                NFeDataSet.SetCampo($"vIBSMonoDif_UB101={item.IbsCbs.ValorIbsMonofasicoDiferido.Value.ToString("0.00").Replace(",", ".")}");
                NFeDataSet.SetCampo($"pDifCBS_UB102={item.IbsCbs.PercDiferimentoCbsMonofasia.Value.ToString("0.0000").Replace(",", ".")}");
                NFeDataSet.SetCampo($"vCBSMonoDif_UB103={item.IbsCbs.ValorCbsMonofasicaDiferida.Value.ToString("0.00").Replace(",", ".")}");
            }

            if (item.IbsCbs.ValorTotalIbsMonofasicoItem.HasValue)
            {
                NFeDataSet.SetCampo($"vTotIBSMonoItem_UB104={item.IbsCbs.ValorTotalIbsMonofasicoItem.Value.ToString("0.00").Replace(",", ".")}");
            }

            if (item.IbsCbs.ValorTotalCbsMonofasicaItem.HasValue)
            {
                NFeDataSet.SetCampo($"vTotCBSMonoItem_UB105={item.IbsCbs.ValorTotalCbsMonofasicaItem.Value.ToString("0.00").Replace(",", ".")}");
            }

            // Credit-transfer and Manaus free-zone credit values are written only when the
            // situation flags ask for them, and then must be present.
            if (item.IbsCbs.SituacaoTributaria.IsTransfCred)
            {
                NFeDataSet.SetCampo($"vIBS_UB107={item.IbsCbs.VIBSTransfCred.Value.ToString("0.00").Replace(",", ".")}");
                NFeDataSet.SetCampo($"vCBS_UB108={item.IbsCbs.VCBSTransfCred.Value.ToString("0.00").Replace(",", ".")}");
            }

            if (item.IbsCbs.SituacaoTributaria.IsCredPresIBSZFM)
            {
                NFeDataSet.SetCampo($"tpCredPresIBSZFM_UB133={item.IbsCbs.TpCredPresIBSZFM}");
                NFeDataSet.SetCampo($"vCredPresIBSZFM_UB134={item.IbsCbs.VCredPresIBSZFM.Value.ToString("0.00").Replace(",", ".")}");
            }
        }

        // Note totals come straight from the item values. vNF is the net value plus ST (excluding
        // CST 60) minus exempted ICMS, e.g. 1000 + 50 − 20 = 1030; when the declaration file was
        // read, the net value 1000 is used instead.
        void carregaTotal()
        {
            var somarValorLiquido = itens.Sum(i => i.ValorLiquido);
            // CST 60 items carry ST already retained earlier, so their ST value is left out of the
            // note's ST total and of vNF.
            var somarIcmsSt = itens.Where(i => i.CstIcms != "60").Sum(i => i.ValorIcmsSt);
            var ValorIcmsDesonerado = itens.Sum(i => i.ValorIcmsDesonerado);
            var vII = declaracoesDeImportacao == null || !declaracoesDeImportacao.Any() ? 0.00M : declaracoesDeImportacao.Sum(d => d.Imposto.vII.ToDecimal("."));
            var vNF = somarValorLiquido + somarIcmsSt - ValorIcmsDesonerado;
            var totalDaNota = declaracoesDeImportacao == null ? vNF : somarValorLiquido;
            // IPI is split with the same test as carregaDevolucaoDeIpi, so vIPI plus vIPIDevol
            // always equals the sum of the items' IPI.
            var vIpiDevolucao = itens.Where(i => ehItemDeDevolucaoDeIpi(i)).Sum(i => i.ValorIpi);
            var vIpiRetorno = itens.Sum(i => i.ValorIpi) - vIpiDevolucao;
            NFeDataSet.SetCampo($"vBC_W03={itens.Sum(i => i.ValorBcIcms).ToString("0.00").Replace(",", ".")}");
            NFeDataSet.SetCampo($"vICMS_W04={itens.Sum(i => i.ValorIcmsDevido).ToString("0.00").Replace(",", ".")}");
            NFeDataSet.SetCampo($"vICMSDeson_W04a={itens.Sum(i => i.ValorIcmsDesonerado).ToString("0.00").Replace(",", ".")}");
            NFeDataSet.SetCampo($"vFCP_W04h={0.00}");
            NFeDataSet.SetCampo($"vBCST_W05={itens.Where(i => i.CstIcms != "60" || i.Csosn != null).Sum(i => i.ValorBcIcmsSt).ToString("0.00").Replace(",", ".")}"); // CST 60 vai somente em ST
            NFeDataSet.SetCampo($"vST_W06={somarIcmsSt.ToString("0.00").Replace(",", ".")}");
            NFeDataSet.SetCampo($"vFCPST_W06a={0.00}");
            NFeDataSet.SetCampo($"vFCPSTRet_W06b={0.00}");
            // Monophasic totals repeat the item calculation, rounding each item before summing, so
            // the totals match the per-item fields exactly.
            var listaitensmonofasico = nota.Itens
            .Where(i => i.CstIcms == CstIcmsVO.TributacaoMonofasica02.Codigo)
            .ToList();
            if (listaitensmonofasico.Any())
            {
                decimal qBCMono = 0;
                decimal vICMSMono = 0;
                foreach (var item in listaitensmonofasico)
                {
                    decimal adRemIcmsMono = item.ItemDeEstoque?.InfoCombustivel?.AliquotaIcmsAdRem ?? 0;
                    qBCMono += item.QuantidadeTributavel;
                    vICMSMono += decimal.Round(item.QuantidadeTributavel * adRemIcmsMono, 2);
                }
                NFeDataSet.SetCampo($"qBCMono_W06b1={qBCMono.ToString("0.00").Replace(",", ".")}");
                NFeDataSet.SetCampo($"vICMSMono_W06c={vICMSMono.ToString("0.00").Replace(",", ".")}");
            }
            var listaitensmonofasico61 = nota.Itens
            .Where(i => i.CstIcms == CstIcmsVO.TributacaoMonofasica61.Codigo)
            .ToList();
            if (listaitensmonofasico61.Any())
            {
                decimal qBCMono = 0;
                decimal vICMSMono = 0;
                foreach (var item in listaitensmonofasico61)
                {
                    decimal adRemIcmsMono = item.ItemDeEstoque?.InfoCombustivel?.AliquotaIcmsAdRem ?? 0;
                    qBCMono += item.QuantidadeTributavel;
                    vICMSMono += decimal.Round(item.QuantidadeTributavel * adRemIcmsMono, 2);
                }
                NFeDataSet.SetCampo($"qBCMonoRet_W06d1={qBCMono.ToString("0.00").Replace(",", ".")}");
                NFeDataSet.SetCampo($"vICMSMonoRet_W06e={vICMSMono.ToString("0.00").Replace(",", ".")}");
            }
            NFeDataSet.SetCampo($"vProd_W07={itens.Sum(i => i.ValorTotal).ToString("0.00").Replace(",", ".")}");
            NFeDataSet.SetCampo($"vFrete_W08={itens.Sum(i => i.ValorFrete).ToString("0.00").Replace(",", ".")}");
            NFeDataSet.SetCampo($"vSeg_W09={itens.Sum(i => i.ValorSeguro).ToString("0.00").Replace(",", ".")}");
            NFeDataSet.SetCampo($"vDesc_W10={itens.Sum(i => i.ValorDesconto).ToString("0.00").Replace(",", ".")}");
            // The whole field string is formatted first and commas replaced afterwards, which
            // converts the decimal separator for vII as well.
            NFeDataSet.SetCampo($"vII_W11={vII:0.00}".Replace(",", "."));
            NFeDataSet.SetCampo($"vIPI_W12={vIpiRetorno.ToString("0.00").Replace(",", ".")}");
            NFeDataSet.SetCampo($"vIPIDevol_W12a={vIpiDevolucao.ToString("0.00").Replace(",", ".")}");
            NFeDataSet.SetCampo($"vPIS_W13={itens.Sum(i => i.ValorPis).ToString("0.00").Replace(",", ".")}");
            NFeDataSet.SetCampo($"vCOFINS_W14={itens.Sum(i => i.ValorCofins).ToString("0.00").Replace(",", ".")}");
            NFeDataSet.SetCampo($"vOutro_W15={itens.Sum(i => i.ValorOutrasDespesas).ToString("0.00").Replace(",", ".")}");
            NFeDataSet.SetCampo($"vNF_W16={totalDaNota.ToString("0.00").Replace(",", ".")}");
            NFeDataSet.SetCampo($"vTotTrib_W16a={itens.Sum(i => i.ValorDosTributos).ToString("0.00").Replace(",", ".")}");
            // For interstate sales to final, non-taxpayer consumers the destination-state total is
            // a fixed 8.5% of the net value, e.g. 1000 gives 85.00; carregaTotalIcmsUfDestino,
            // called next, writes the same field from the items' own values.
            var cfop = nota.Cliente.Municipio.Estado.Sigla != nota.InscricaoEstadual.Endereco.Municipio.Estado.Sigla;
            if (cfop && nota.Cliente.IsNaoContribuinteInscricaoEstadual)
            {
                // Apenas em venda interestadual
                if (nota.IsConsumidorFinal.HasValue)
                {
                    if (nota.IsConsumidorFinal.Value == 1 && nota.Cliente.IsNaoContribuinteInscricaoEstadual)
                    {
                        var perDifal = 8.5M;
                        var difal = somarValorLiquido * (perDifal / 100.00M);
                        NFeDataSet.SetCampo($"vFCPUFDest_W04c={0.00.ToString("0.00").Replace(",", ".")}");
                        NFeDataSet.SetCampo($"vICMSUFDest_W04e={difal.ToString("0.00").Replace(",", ".")}");
                        NFeDataSet.SetCampo($"vICMSUFRemet_W04g={0.00.ToString("0.00").Replace(",", ".")}");
                    }
                }
            }
            // IBS/CBS totals follow the same system parameter as the item groups; the base is zero
            // when no item has a taxed IBS/CBS situation.
            if (!repositorio.ParametrosDeSistema.ValorDeParametroAsBool("IBS_CBS_HABILITADO_NFE"))
            {
                return;
            }

            if (nota.IsPossuiIbsCbs)
            {
                if (nota.Itens.Any(i => (i.IbsCbs?.SituacaoTributaria != null) && (i.IbsCbs.SituacaoTributaria.IsIBSCBS)))
                {
                    NFeDataSet.SetCampo($"vBCIBSCBS_W35={((nota.IBSCBSTot.VBCIBSCBS)).ToString("0.00").Replace(",", ".")}");
                }
                else
                {
                    NFeDataSet.SetCampo($"vBCIBSCBS_W35={0.00.ToString("0.00").Replace(",", ".")}");
                }

                NFeDataSet.SetCampo($"vDif_W38={nota.IBSCBSTot.GIBS.GIBSUF.VDif.ToString("0.00").Replace(",", ".")}");
                NFeDataSet.SetCampo($"vDevTrib_W39={nota.IBSCBSTot.GIBS.GIBSUF.VDevTrib.ToString("0.00").Replace(",", ".")}");
                NFeDataSet.SetCampo($"vIBSUF_W41={nota.IBSCBSTot.GIBS.GIBSUF.VIBSUF.ToString("0.00").Replace(",", ".")}");

                NFeDataSet.SetCampo($"vDif_W43={nota.IBSCBSTot.GIBS.GIBSMun.VDif.ToString("0.00").Replace(",", ".")}");
                NFeDataSet.SetCampo($"vDevTrib_W44={nota.IBSCBSTot.GIBS.GIBSMun.VDevTrib.ToString("0.00").Replace(",", ".")}");
                NFeDataSet.SetCampo($"vIBSMun_W46={nota.IBSCBSTot.GIBS.GIBSMun.VIBSMun.ToString("0.00").Replace(",", ".")}");

                NFeDataSet.SetCampo($"vIBS_W47={nota.IBSCBSTot.GIBS.VIBS.ToString("0.00").Replace(",", ".")}");
                NFeDataSet.SetCampo($"vCredPres_W48={nota.IBSCBSTot.GIBS.VCredPres.ToString("0.00").Replace(",", ".")}");
                NFeDataSet.SetCampo($"vCredPresCondSus_W49={nota.IBSCBSTot.GIBS.VCredPresCondSus.ToString("0.00").Replace(",", ".")}");

                NFeDataSet.SetCampo($"vDif_W53={nota.IBSCBSTot.GCBS.VDif.ToString("0.00").Replace(",", ".")}");
                NFeDataSet.SetCampo($"vDevTrib_W54={nota.IBSCBSTot.GCBS.VDevTrib.ToString("0.00").Replace(",", ".")}");
                NFeDataSet.SetCampo($"vCBS_W56={nota.IBSCBSTot.GCBS.VCBS.ToString("0.00").Replace(",", ".")}");
                NFeDataSet.SetCampo($"vCredPres_W56a={nota.IBSCBSTot.GCBS.VCredPres.ToString("0.00").Replace(",", ".")}");
                NFeDataSet.SetCampo($"vCredPresCondSus_W56b={nota.IBSCBSTot.GCBS.VCredPresCondSus.ToString("0.00").Replace(",", ".")}");
            }
        }

        // Writes the destination-state total from the sum of the items' destination ICMS, under
        // the same interstate final-consumer condition as carregaIcmsUfDestino but without the
        // Simples Nacional exclusion.
        void carregaTotalIcmsUfDestino()
        {
            var cfop = nota.Cliente.Municipio.Estado.Sigla != nota.InscricaoEstadual.Endereco.Municipio.Estado.Sigla;
            if (cfop)
            {
                // Apenas em venda interestadual
                if (nota.IsConsumidorFinal.HasValue)
                {
                    if (nota.IsConsumidorFinal.Value == 1 && nota.Cliente.IsNaoContribuinteInscricaoEstadual)
                    {
                        NFeDataSet.SetCampo($"vFCPUFDest_W04c={0.00.ToString("0.00").Replace(",", ".")}");
                        NFeDataSet.SetCampo($"vICMSUFDest_W04e={nota.Itens.Sum(i => i.ValorIcmsUfDestino).ToString("0.00").Replace(",", ".")}");
                        NFeDataSet.SetCampo($"vICMSUFRemet_W04g={0.00.ToString("0.00").Replace(",", ".")}");
                    }
                }
            }
        }

        // One VOL group per volume; species is always written, while quantity and weights (three
        // decimals) appear only when set.
        void carregaVolumes()
        {
            foreach (var v in nota.Volumes)
            {
                NFeDataSet.IncluirParte("VOL");
                if (v.Quantidade.HasValue)
                {
                    NFeDataSet.SetCampo($"qVol_X27={v.Quantidade.Value}");
                }
                NFeDataSet.SetCampo($"esp_X28={v.Especie}");
                if (v.PesoLiquido.HasValue)
                {
                    NFeDataSet.SetCampo($"pesoL_X31={v.PesoLiquido.Value.ToString("0.000").Replace(",", ".")}");
                }
                if (v.PesoBruto.HasValue)
                {
                    NFeDataSet.SetCampo($"pesoB_X32={v.PesoBruto.Value.ToString("0.000").Replace(",", ".")}");
                }
                NFeDataSet.SalvarParte("VOL");
            }
        }

        // No billing group when there are no installments or when a single installment is due on
        // the issue date.
        void carregaCobranca()
        {
            if (nota.Duplicatas == null || !nota.Duplicatas.Any())
            {
                return;
            }

            var apenasUmaParcela = nota.Duplicatas.Count == 1;
            var possuiVencimentoNoDiaDaEmissao = nota.Duplicatas.First().DataVencimento.Date == nota.DataDeEmissao.Date;

            if (apenasUmaParcela && possuiVencimentoNoDiaDaEmissao)
            {
                return;
            }

            var somarIcmsDesonerado = nota.Itens.Sum(i => i.ValorIcmsDesonerado);
            // Original and net billing values are the sum of principal plus retentions less the
            // exempted ICMS, e.g. two installments of 500 and 20 exempted give 980.00.
            var somarDuplicatas = nota.Duplicatas.Sum(c => c.ValorPrincipal + c.ValorDasRetencoes) - somarIcmsDesonerado;

            NFeDataSet.SetCampo($"nFat_Y03={nota.NumeroNotaFiscal}");
            NFeDataSet.SetCampo($"vOrig_Y04={somarDuplicatas.ToString("0.00").Replace(",", ".")}");
            NFeDataSet.SetCampo($"vDesc_Y05={0.0}");
            NFeDataSet.SetCampo($"vLiq_Y06={somarDuplicatas.ToString("0.00").Replace(",", ".")}");

            foreach (var c in nota.Duplicatas)
            {
                NFeDataSet.IncluirCobranca();
                // Installment numbers are zero-padded to three digits, e.g. 1 becomes "001".
                NFeDataSet.SetCampo($"nDup_Y08={c.NumeroParcela.ToInt().ToString("000")}");
                NFeDataSet.SetCampo($"dVenc_Y09={c.DataVencimento:yyyy-MM-dd}");
                NFeDataSet.SetCampo($"vDup_Y10={((c.ValorPrincipal + c.ValorDasRetencoes)).ToString("0.00").Replace(",", ".")}");
                NFeDataSet.SalvarCobranca();
            }
        }

        // Sales default to tPag 14 with the net value less exempted ICMS; returns, adjustments and
        // notes with CFOP 5934 or 6934 use tPag 90 with a value of zero.
        void carregaPagamento()
        {
            var pagamentoVista = pagamentoEhAVista();

            var formaDePagamento = pagamentoVista ? 14 : 90;

            var total = formaDePagamento == 14 ? nota.ValorLiquido - nota.Itens.Sum(i => i.ValorIcmsDesonerado) : 0M;

            NFeDataSet.IncluirParte("YA");
            NFeDataSet.SetCampo($"tPag_YA02={formaDePagamento}");
            NFeDataSet.SetCampo($"vPag_YA03={total.ToString("0.00").Replace(",", ".")}");
            NFeDataSet.SalvarParte("YA");
        }


        bool pagamentoEhAVista()
        {
            if (nota.Finalidade == FinalidadeDeNFeVO.Devolucao.Codigo)
                return false;

            if (nota.Finalidade == FinalidadeDeNFeVO.Ajuste.Codigo)
                return false;

            if (nota.Itens.Any(i => i.CfopSaida == 5934 || i.CfopSaida == 6934))
                return false;

            return true;
        }

        // A missing freight mode throws; "no transport" writes only the mode and skips the carrier
        // and vehicle data.
        void carregaTransporte()
        {
            if (nota.ModalidadeFrete == null)
            {
                throw new Exception("Modalidade de transporte não informada!");
            }

            NFeDataSet.SetCampo($"modFrete_X02={nota.ModalidadeFrete}");

            if (nota.ModalidadeFrete == ModalidadeFreteVO.SemOcorrenciaDeTransporte.Codigo)
            {
                return;
            }

            if (nota.Transportadora != null)
            {
                NFeDataSet.SetCampo(nota.Transportadora.Juridica
                    ? $"CNPJ_X04={nota.Transportadora.Cnpj}"
                    : $"CPF_X05={nota.Transportadora.Cpf}");
                NFeDataSet.SetCampo($"xNome_X06={nota.Transportadora.Nome}");
                if (!string.IsNullOrEmpty(nota.Transportadora.InscricaoEstadual))
                {
                    NFeDataSet.SetCampo($"IE_X07={nota.Transportadora.InscricaoEstadual.RemoveNonNumericChars()}");
                }
                if (!string.IsNullOrEmpty(nota.Transportadora.Logradouro) && !string.IsNullOrEmpty(nota.Transportadora.Numero))
                {
                    // Street and number are joined with one space and written only when both
                    // exist.
                    NFeDataSet.SetCampo($"xEnder_X08={nota.Transportadora.Logradouro} {nota.Transportadora.Numero}");
                }
                if (nota.Transportadora.IdMunicipio > 0)
                {
                    NFeDataSet.SetCampo($"xMun_X09={nota.Transportadora.Municipio.Nome}");
                    NFeDataSet.SetCampo($"UF_X10={nota.Transportadora.Municipio.Estado.Sigla}");
                }
            }

            if (!string.IsNullOrEmpty(nota.PlacaDoVeiculo))
            {
                // Dashes are removed from plates, e.g. "ABC-1234" becomes "ABC1234".
                NFeDataSet.SetCampo($"placa_X19={nota.PlacaDoVeiculo.Replace("-", string.Empty)}");
            }
            if (!string.IsNullOrEmpty(nota.UnidadeDaFederacaoDoVeiculo?.Sigla))
            {
                NFeDataSet.SetCampo($"UF_X20={nota.UnidadeDaFederacaoDoVeiculo?.Sigla}");
            }
            if (!string.IsNullOrEmpty(nota.PlacaDoReboque))
            {
                NFeDataSet.SetCampo($"placa_X23={nota.PlacaDoReboque.Replace("-", string.Empty)}");
            }
            if (!string.IsNullOrEmpty(nota.UnidadeDaFederacaoDoReboque?.Sigla))
            {
                NFeDataSet.SetCampo($"UF_X24={nota.UnidadeDaFederacaoDoReboque?.Sigla}");
            }
        }

        // Fixed technical-responsible contact data; the CSRT id follows the same environment
        // choice as InicializaComponente and is written only when set for the issuer's state.
        void carregaResponsavelTecnico()
        {
            NFeDataSet.SetCampo("CNPJ_ZD02=00000000000000");
            NFeDataSet.SetCampo("xContato_ZD04=Suporte Tecnico");
            NFeDataSet.SetCampo("email_ZD05=suporte@fornecedor.example");
            NFeDataSet.SetCampo("fone_ZD06=00000000000");

            if (nota.InscricaoEstadual.IsAmbienteNFeHomologacao)
            {
                if (nota.InscricaoEstadual.Endereco.Municipio.Estado.IdCsrtNFeHomologacao != null)
                {
                    NFeDataSet.SetCampo($"idCSRT_ZD08={nota.InscricaoEstadual.Endereco.Municipio.Estado.IdCsrtNFeHomologacao.ToString()}");
                }
            }
            else if (nota.InscricaoEstadual.IsAmbienteNFeProducao)
            {
                if (nota.InscricaoEstadual.Endereco.Municipio.Estado.IdCsrtNFeProducao != null)
                {
                    NFeDataSet.SetCampo($"idCSRT_ZD08={nota.InscricaoEstadual.Endereco.Municipio.Estado.IdCsrtNFeProducao.ToString()}");
                }
            }
        }

        // Line breaks become spaces; the fiscal text also loses square brackets, the complementary
        // text does not.
        void carregaInformacoesAdicionais()
        {
            if (nota.InformacoesAdicionaisFisco != null)
            {
                NFeDataSet.SetCampo($"infAdFisco_Z02={nota.InformacoesAdicionaisFisco.Replace("\n", " ").Replace("\r", " ").Replace("[", "").Replace("]", "").Trim()}");
            }
            if (nota.InformacoesComplementares != null)
            {
                NFeDataSet.SetCampo($"infCpl_Z03={nota.InformacoesComplementares.Replace("\n", " ").Replace("\r", " ").Trim()}");
            }
        }

        // Export place fields only for foreign clients on outgoing notes; the city name is cut to
        // 60 characters.
        void carregaExportacaoPaisEstrangeiro()
        {
            if (nota.Cliente.IsEstrangeiro && nota.TipoDeNotaFiscal == TipoDeNotaFiscalVO.Saida.Id)
            {
                NFeDataSet.SetCampo($"UFSaidaPais_ZA02={nota.InscricaoEstadual.Endereco.Municipio.Estado.Sigla}");
                NFeDataSet.SetCampo($"xLocExporta_ZA03={nota.InscricaoEstadual.Endereco.Municipio.Nome.Truncate(60)}");
            }
        }

        // Runs once per item, rereading DetExport.txt each time, so every item gets the same
        // export detail. Each line must be key=value; duplicate keys throw on Add, and nRE, chNFe
        // and qExport are required.
        void carregaDetalheExportacao()
        {
            if (!Directory.Exists(CaminhoBaseArquivosNFe) || !File.Exists($"{CaminhoBaseArquivosNFe}\\DetExport.txt"))
                return;

            var lines = File.ReadAllLines($"{CaminhoBaseArquivosNFe}\\DetExport.txt");

            var delimiter = new[] { '=' };

            var dicionario = new Dictionary<string, string>();

            foreach (var line in lines)
            {
                string[] chaveValor = line.Split(delimiter);
                dicionario.Add(chaveValor[0], chaveValor[1]);
            }

            NFeDataSet.IncluirParte("DetExport");

            if (dicionario.ContainsKey("nDraw"))
            {
                var nDraw = dicionario["nDraw"];
                if (!string.IsNullOrWhiteSpace(nDraw))
                {
                    NFeDataSet.SetCampo($"nDraw_I51={nDraw}");
                }

            }

            NFeDataSet.IncluirParte("ExportInd");
            NFeDataSet.SetCampo($"nRE_I53={dicionario["nRE"]}");
            NFeDataSet.SetCampo($"chNFe_I54={dicionario["chNFe"]}");
            NFeDataSet.SetCampo($"qExport_I55={dicionario["qExport"]}");
            NFeDataSet.SalvarParte("ExportInd");

            NFeDataSet.SalvarParte("DetExport");
        }

        // Pesticide data writes one ZF group per prescription; otherwise a transit guide writes
        // its single set of fields, with the series only when not blank.
        void carregaDadosAgropecuarios()
        {
            if (nota.DadosAgropecuarios == null)
                return;

            if (nota.DadosAgropecuarios.IsDefensivos)
            {
                foreach (var t in nota.DadosAgropecuarios.Defensivos)
                {
                    NFeDataSet.IncluirParte("ZF");
                    NFeDataSet.SetCampo($"nReceituario_ZF03={t.NumeroDoReceituario}");
                    NFeDataSet.SetCampo($"CPFRespTec_ZF03a={t.CpfDoResponsavel.DesformataCnpjCpf()}");
                    NFeDataSet.SalvarParte("ZF");
                }
            }
            else if (nota.DadosAgropecuarios.IsGuiaDeTransito)
            {
                NFeDataSet.SetCampo($"tpGuia_ZF05={TipoDeGuiaDeTransitoVO.Tipo(nota.DadosAgropecuarios.GuiaDeTransito.Tipo).Codigo}");
                NFeDataSet.SetCampo($"UFGuia_ZF06={nota.DadosAgropecuarios.GuiaDeTransito.UFDeEmissao}");
                if (!string.IsNullOrWhiteSpace(nota.DadosAgropecuarios.GuiaDeTransito.Serie))
                {
                    NFeDataSet.SetCampo($"serieGuia_ZF07={nota.DadosAgropecuarios.GuiaDeTransito.Serie}");
                }
                NFeDataSet.SetCampo($"nGuia_ZF08={nota.DadosAgropecuarios.GuiaDeTransito.Numero}");
            }
        }
    }

    /// <summary>
    /// Overrides the certificate set by InicializaComponente, so it must be called after it or the
    /// default certificate comes back.
    /// </summary>
    public void UsaCertificadoDoEmitente(string caminhoDoPfx, string senha)
    {
        NFe.CaminhoCertificado = caminhoDoPfx;
        NFe.SenhaCertificado = senha;
    }

    /// <summary>
    /// Returns the XML the dataset has built, so CarregaNota must have completed first.
    /// </summary>
    public string GeraXml()
    {
        return NFeDataSet.LoteNFe;
    }

    public string AssinaNFe(string arquivoXml)
    {
        return NFe.AssinarNota(arquivoXml);
    }

    /// <summary>
    /// Sends synchronously with lote number "1" and turns the component's raw response into the
    /// typed return object.
    /// </summary>
    public Infra.NFe.Types.RetEnviNFe.TRetEnviNFe TransmiteNFe(string arquivoXmlAssinado)
    {
        return RetEnviNFeDeserializer.Deserialize(NFe.EnviarNFSincrono("1", arquivoXmlAssinado, false));
    }

    /// <summary>
    /// Event time is local time without offset; the offset is passed separately, with sequence 1
    /// and lote "1".
    /// </summary>
    public Infra.NFe.EventoGenerico.retEnvEvento.TRetEnvEvento CancelaNFe(string chaveDeAcesso, string numeroProtocolo, string justificativa)
    {
        var data = DateTime.Now.ToString("yyyy-MM-dd'T'HH:mm:ss");
        return RetEnvEventoDeserializer.Deserialize(NFe.CancelarNFeEventoIdLote(chaveDeAcesso, numeroProtocolo, justificativa, data, 1, UtcOffset, "1"));
    }

    /// <summary>
    /// The correction letter response is parsed as XML; when it holds infEvento the status is read
    /// from the event, otherwise from the batch envelope. Missing nodes give null fields instead of
    /// throwing.
    /// </summary>
    public ProtocoloNFe EnviaCartaDeCorrecao(string chaveDeAcesso, string textoCorrecao, int sequencia)
    {
        var data = DateTime.Now.ToString("yyyy-MM-dd'T'HH:mm:ss");
        var cUF = NFe.ObterCodigoUF(NFe.UF).ToString();
        var retEnvEvento = ((IspdNFeX)NFe).EnviarCCe(chaveDeAcesso, textoCorrecao, data, cUF, "123", sequencia, UtcOffset);
        var doc = new System.Xml.XmlDocument();
        doc.LoadXml(retEnvEvento);

        var ns = new System.Xml.XmlNamespaceManager(doc.NameTable);
        ns.AddNamespace("a", "http://www.portalfiscal.inf.br/nfe/wsdl/NFeRecepcaoEvento4");
        ns.AddNamespace("b", "http://www.portalfiscal.inf.br/nfe");

        var path = retEnvEvento.Contains("infEvento")
            ? "/a:nfeResultMsg/b:retEnvEvento/b:retEvento/b:infEvento"
            : "/a:nfeResultMsg/b:retEnvEvento";
        return new ProtocoloNFe
        {
            CodigoSituacao = doc.SelectSingleNode(path + "/b:cStat", ns)?.InnerText,
            Motivo = doc.SelectSingleNode(path + "/b:xMotivo", ns)?.InnerText,
            NumeroProtocolo = doc.SelectSingleNode(path + "/b:nProt", ns)?.InnerText
        };
    }

    /// <summary>
    /// Reads the "-cce.xml" file saved for the key in the recipient XML folder; XmlDocument.Load
    /// throws when it does not exist.
    /// </summary>
    public string ConsultaXmlDeCartaDeCorrecao(string chaveDeAcesso)
    {
        var arquivoDeCorrecao = NFe.DiretorioXmlDestinatario + "\\" + chaveDeAcesso + "-cce.xml";
        System.Xml.XmlDocument xDoc = new System.Xml.XmlDocument();
        xDoc.Load(arquivoDeCorrecao);
        return xDoc.InnerXml;
    }

    /// <summary>
    /// The PDF goes to a timestamp-named temporary file that is read into memory and deleted in
    /// finally, even when export or reading fails.
    /// </summary>
    public byte[] GeraCartaDeCorrecaoEmPdf(string arquivoXml)
    {
        var nameFile = getFileNameFromCurrentDateTime() + ".pdf";
        var fullPath = Path.Combine(Path.GetTempPath(), nameFile);
        try
        {
            NFe.ExportarCCe(arquivoXml, fullPath);
            byte[] result = System.IO.File.ReadAllBytes(fullPath);
            return result;

        }
        finally
        {
            if (System.IO.File.Exists(fullPath))
                System.IO.File.Delete(fullPath);
        }
    }

    /// <summary>
    /// Same lookup as ConsultaXmlDeCartaDeCorrecao but for the "-nfe.xml" file of the key.
    /// </summary>
    public string ConsultaXml(string chaveDeAcesso)
    {
        var arquivoDeCorrecao = NFe.DiretorioXmlDestinatario + "\\" + chaveDeAcesso + "-nfe.xml";
        System.Xml.XmlDocument xDoc = new System.Xml.XmlDocument();
        xDoc.Load(arquivoDeCorrecao);
        return xDoc.InnerXml;
    }

    /// <summary>
    /// The logo is written to a temporary PNG before export; the PDF and the logo file are deleted
    /// after the bytes are read. A null logo leaves LogotipoEmitente null and skips the logo
    /// deletion.
    /// </summary>
    public byte[] GeraDanfePreview(string arquivoXml, byte[] logotipo)
    {
        var nameFile = getFileNameFromCurrentDateTime() + ".pdf";
        var fullPath = Path.Combine(Path.GetTempPath(), nameFile);
        NFe.LogotipoEmitente = salvaLogotipo(logotipo);
        NFe.ExportarPreverDanfe(arquivoXml, null, fullPath);
        byte[] result = System.IO.File.ReadAllBytes(fullPath);
        System.IO.File.Delete(fullPath);
        if (NFe.LogotipoEmitente != null)
        {
            System.IO.File.Delete(NFe.LogotipoEmitente);
        }

        return result;
    }

    /// <summary>
    /// Same temporary-file flow as GeraDanfePreview, using the final DANFE export instead of the
    /// preview.
    /// </summary>
    public byte[] GeraDanfe(string arquivoXml, byte[] logotipo)
    {
        var nameFile = getFileNameFromCurrentDateTime() + ".pdf";
        var fullPath = Path.Combine(Path.GetTempPath(), nameFile);
        NFe.LogotipoEmitente = salvaLogotipo(logotipo);
        NFe.ExportarDanfe("123", arquivoXml, null, 1, fullPath);
        byte[] result = System.IO.File.ReadAllBytes(fullPath);
        System.IO.File.Delete(fullPath);
        if (NFe.LogotipoEmitente != null)
        {
            System.IO.File.Delete(NFe.LogotipoEmitente);
        }

        return result;
    }

    /// <summary>
    /// Associa os itens de devolução aos itens da nota original.
    /// A associação é feita por similaridade dos dados: código do produto, valor unitário da nota original de entrada e descrição do item.
    /// Quando houver empate, prefere itens com quantidade equivalente à devolução.
    /// </summary>
    public static Dictionary<NotaFiscalDeSaidaBO.Item, int> AssociaItensDaNotaOriginal(
        IList<NotaFiscalDeSaidaBO.Item> itensDaDevolucao,
        IList<(int? IdItemDeEstoque, decimal Quantidade, decimal ValorUnitario, string Especificacoes)> itensDaNotaOriginal)
    {
        var resultado = new Dictionary<NotaFiscalDeSaidaBO.Item, int>();

        // Nothing to match when the original note was not found or had no items.
        if (itensDaNotaOriginal == null || itensDaNotaOriginal.Count == 0 || itensDaDevolucao == null)
        {
            return resultado;
        }

        var indicesDaNotaOriginal = obtemIndicesDaNotaOriginal();

        // With one original item every returned item maps to item 1, without scoring.
        if (indicesDaNotaOriginal.Count == 1)
        {
            foreach (var itemDoProdutor in itensDaDevolucao)
            {
                resultado[itemDoProdutor] = 1;
            }

            return resultado;
        }

        var candidatosOrdenados = new List<(NotaFiscalDeSaidaBO.Item ItemDoProdutor, int IndiceDaNotaOriginal, int Pontuacao,
            bool MesmaQuantidade, decimal DiferencaDeValorUnitario)>();

        foreach (var itemDoProdutor in itensDaDevolucao)
        {
            var chaveDoItemDoProdutor = normalizaDescricao(itemDoProdutor.Especificacoes);

            var candidatosDoItem = new List<(NotaFiscalDeSaidaBO.Item ItemDoProdutor, int IndiceDaNotaOriginal, int Pontuacao,
                bool MesmaQuantidade, decimal DiferencaDeValorUnitario)>();

            foreach (var (itemDaNotaOriginal, indiceDaNotaOriginal, chaveDoItemNotaOriginal) in indicesDaNotaOriginal)
            {
                // Stock ids count only when both sides have one; items with two different ids are
                // never candidates.
                var mesmoItem = itemDoProdutor.IdItem.HasValue && itemDaNotaOriginal.IdItemDeEstoque.HasValue;
                if (mesmoItem && itemDoProdutor.IdItem != itemDaNotaOriginal.IdItemDeEstoque)
                {
                    continue;
                }

                var diferencaDeValorUnitario = Math.Abs(itemDoProdutor.ValorUnitario - itemDaNotaOriginal.ValorUnitario);
                // Price tolerance is 0.5% of the original price with a floor of 0.01, e.g. 10.00
                // allows 0.05 and 1.00 allows 0.01.
                var valorUnitarioProximo = diferencaDeValorUnitario <= Math.Max(0.01M, itemDaNotaOriginal.ValorUnitario * 0.005M);
                // Score: same stock item 4, same description 2, close price 1; e.g. all three give
                // 7, id plus price gives 5.
                var pontuacao = (mesmoItem ? 4 : 0) +
                                (isMesmaDescricao(chaveDoItemDoProdutor, chaveDoItemNotaOriginal) ? 2 : 0) +
                                (valorUnitarioProximo ? 1 : 0);

                if (pontuacao == 0)
                {
                    continue;
                }

                candidatosDoItem.Add((itemDoProdutor, indiceDaNotaOriginal, pontuacao, itemDoProdutor.Quantidade == itemDaNotaOriginal.Quantidade,
                    diferencaDeValorUnitario));
            }

            // When two or more originals match only by price, all price-only matches are dropped,
            // e.g. two products sold at the same price cannot be told apart that way.
            if (candidatosDoItem.Count(c => c.Pontuacao == 1) > 1)
            {
                candidatosDoItem = candidatosDoItem.Where(c => c.Pontuacao != 1).ToList();
            }

            candidatosOrdenados.AddRange(candidatosDoItem);
        }

        // Best first: higher score, then equal quantity, then smaller price difference, then
        // earlier original position.
        var candidatosDesempate = candidatosOrdenados
            .OrderByDescending(p => p.Pontuacao)
            .ThenByDescending(p => p.MesmaQuantidade)
            .ThenBy(p => p.DiferencaDeValorUnitario)
            .ThenBy(p => p.IndiceDaNotaOriginal)
            .ToList();

        // Greedy one-to-one pass: each returned item and each original position is taken at most
        // once.
        var indicesJaUsados = new HashSet<int>();

        foreach (var par in candidatosDesempate)
        {
            if (resultado.ContainsKey(par.ItemDoProdutor) || indicesJaUsados.Contains(par.IndiceDaNotaOriginal))
            {
                continue;
            }

            resultado[par.ItemDoProdutor] = par.IndiceDaNotaOriginal;
            indicesJaUsados.Add(par.IndiceDaNotaOriginal);
        }

        // Itens que ficaram sem posição livre recebem o melhor candidato, mesmo que já usado por outro item.
        foreach (var par in candidatosDesempate.Where(p => !resultado.ContainsKey(p.ItemDoProdutor)))
        {
            // Where filters lazily, so after an item's first assignment its later candidates are
            // skipped and it keeps its best one; items with no candidate stay out of the map.
            resultado[par.ItemDoProdutor] = par.IndiceDaNotaOriginal;
        }

        return resultado;


        // Positions are 1-based and paired with the normalized description, computed once per
        // original item.
        List<((int? IdItemDeEstoque, decimal Quantidade, decimal ValorUnitario, string Especificacoes) ItemDaNotaOriginal, int IndiceDaNotaOriginal, string ChaveDoItemNotaOriginal)> obtemIndicesDaNotaOriginal()
        {
            var indices = new List<((int? IdItemDeEstoque, decimal Quantidade, decimal ValorUnitario, string Especificacoes) ItemDaNotaOriginal, int IndiceDaNotaOriginal, string ChaveDoItemNotaOriginal)>();

            var indicePorPosicaoOriginal = 0;
            foreach (var itemDaNotaOriginal in itensDaNotaOriginal)
            {
                indicePorPosicaoOriginal = indicePorPosicaoOriginal + 1;
                indices.Add((itemDaNotaOriginal, indicePorPosicaoOriginal,
                    normalizaDescricao(itemDaNotaOriginal.Especificacoes)));
            }

            return indices;
        }

        // Descriptions under 5 characters never match; otherwise one must equal the other or
        // appear inside it as whole words, e.g. "CAFE MOIDO" matches "CAFE MOIDO 500G".
        bool isMesmaDescricao(string descricaoDaDevolucao, string descricaoOriginal)
        {
            if (descricaoDaDevolucao.Length < 5 || descricaoOriginal.Length < 5)
            {
                return false;
            }

            return descricaoDaDevolucao == descricaoOriginal ||
                   (" " + descricaoOriginal + " ").Contains(" " + descricaoDaDevolucao + " ") ||
                   (" " + descricaoDaDevolucao + " ").Contains(" " + descricaoOriginal + " ");
        }
    }

    /// <summary>
    /// Both CST and enquadramento must be non-blank for the item to carry a taxed IPI group.
    /// </summary>
    internal static bool gravaIpiTributado(NotaFiscalDeSaidaBO.Item item)
    {
        return !string.IsNullOrWhiteSpace(item.CstIpi) && !string.IsNullOrWhiteSpace(item.CEnqIpi);
    }

    /// <summary>
    /// Removes accents by decomposing to FormD and dropping combining marks, uppercases, turns
    /// every non-alphanumeric character into a space and collapses spaces, e.g. "Café  moído-500g"
    /// becomes "CAFE MOIDO 500G". Blank input gives an empty string.
    /// </summary>
    internal static string normalizaDescricao(string texto)
    {
        if (string.IsNullOrWhiteSpace(texto))
        {
            return string.Empty;
        }

        var builder = new System.Text.StringBuilder();
        var normalizado = texto.Normalize(System.Text.NormalizationForm.FormD);

        for (var i = 0; i < normalizado.Length; i++)
        {
            var ch = normalizado[i];
            if (System.Globalization.CharUnicodeInfo.GetUnicodeCategory(ch) != System.Globalization.UnicodeCategory.NonSpacingMark)
            {
                builder.Append(char.IsLetterOrDigit(ch) ? char.ToUpperInvariant(ch) : ' ');
            }
        }

        return string.Join(" ", builder.ToString().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries));
    }

    /// <summary>
    /// Any mode text other than "Normal" is contingency, routed by the issuer's state.
    /// </summary>
    private NFeX.ModoOperacaoNFe selecionaModoOperacao(string modoNFe, string siglaDoEstadoEmissor)
    {
        return modoNFe == "Normal"
            ? ModoOperacaoNFe.moNormal
            : (estadosSvcNacional.Contains(siglaDoEstadoEmissor)
                ? ModoOperacaoNFe.moSVCAN
                : ModoOperacaoNFe.moSVCRS);
    }

    /// <summary>
    /// Unknown modes fall to 7, the same value as SVC-RS.
    /// </summary>
    private int selecionaTipoDeEmissao(ModoOperacaoNFe modoDeOperacao)
    {
        return modoDeOperacao switch
        {
            ModoOperacaoNFe.moNormal => 1,
            ModoOperacaoNFe.moSVCAN => 6,
            _ => 7,
        };
    }

    /// <summary>
    /// Millisecond timestamp name; two calls within the same millisecond get the same name.
    /// </summary>
    private string getFileNameFromCurrentDateTime()
    {
        return DateTime.Now.ToString("yyyyMMddHHmmssfff");
    }

    /// <summary>
    /// Decodes the bytes as an image and saves it as PNG with a random name in the temp folder,
    /// returning the path for the caller to delete; null input gives null.
    /// </summary>
    private string? salvaLogotipo(byte[] logotipo)
    {
        if (logotipo == null)
        {
            return null;
        }

        var image = System.Drawing.Image.FromStream(new System.IO.MemoryStream(logotipo));
        var path = System.IO.Path.GetTempPath();
        var nome = System.IO.Path.GetRandomFileName().RemoveRight(4) + ".png";
        var arquivo = path.Right(2) == @"\" ? path + nome : path + @"\" + nome;
        image.Save(arquivo, System.Drawing.Imaging.ImageFormat.Png);

        return arquivo;
    }
}
