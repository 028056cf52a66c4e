/*
 * Runs the agricultural planning service end to end against a real test database, calling its
 * methods the way the REST host does. A class fixture deletes leftover database files, checks the
 * schemas, seeds one year and one summer season's records in a single unit of work, then opens an
 * administrator session that every call passes first. Each test serializes its request into a JSON
 * stream, calls the service, and unpacks the ApiResponseDTO with helpers that assert success or
 * failure. Audit rows are read back through a separate unit of work. All tests in the class share
 * the seeded rows and whatever earlier tests added.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using DataAccess.Context;
using DataAccess.Entity;
using DataTransfer.DTO;
using DataTransfer.Proxy;
using Domain.Administracao;
using Domain.entity;
using Newtonsoft.Json;
using VeldeVik.services;
using Xunit;

namespace Tests.PlanejamentoAgricolaAPI
{
    /// <summary>
    /// A fresh database with one farm, two plots, a crop with a variety, four fields of the summer
    /// season, an input account with two inputs, a budget version, two crop phases and a production
    /// stage; and a session of the administrator the schema seeds.
    /// </summary>
    public class BancoDePlanejamentoFixture
    {
        /// <summary>
        /// Used both as the database name and as the file-name prefix of the files deleted before
        /// seeding.
        /// </summary>
        public const string Banco = "TESTE_PLANEJAMENTO_API";
        /// <summary>
        /// Filled only after seeding has finished and its unit of work is closed; every service
        /// call takes it as its first argument.
        /// </summary>
        public readonly string Sessao;
        /// <summary>
        /// Ids of the seeded rows, copied out only after SubmitChanges has assigned them.
        /// </summary>
        public readonly int Ano, Fazenda, T1, T2, Soja, Milho, Variedade, Conta, Semente, Adubo, Versao;
        /// <summary>
        /// The four soybean fields: L1 on T1, 30 ha, active, 0% harvested; L2 on T2, 20 ha, active,
        /// 100% harvested; L3 on T1, 5 ha, inactive; L4 on T2, 10 ha, active, 40% harvested and
        /// weighed.
        /// </summary>
        public readonly int L1, L2, L3, L4;

        public BancoDePlanejamentoFixture()
        {
            // Points the process's current directory at the test binaries, so relative paths no
            // longer depend on where the runner was started.
            Environment.CurrentDirectory = AppDomain.CurrentDomain.BaseDirectory;
            // Removing every file that starts with the database name means seeding never runs on
            // top of rows from an earlier run.
            string pasta = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "BancosDeTeste");
            if (Directory.Exists(pasta))
                foreach (string arquivo in Directory.GetFiles(pasta, Banco + "*"))
                    File.Delete(arquivo);
            AppDataContext.CheckSchemas();

            try
            {
                // No session exists yet, so the seed opens a unit of work without one; the finally
                // block closes it even if an insert throws.
                WorkingUnit.InitWithoutSession(Banco);
                var db = WorkingUnit.GetDb();
                // Inserts each row into the table of its runtime type and submits them all at
                // once; after the submit the generated ids are set on the objects. Later calls
                // read those ids, so parents are always written in an earlier batch than their
                // children. It returns 0 only so it can be a Func.
                Func<BasicEntity[], int> grava = linhas =>
                {
                    foreach (var linha in linhas)
                        db.GetTable(linha.GetType()).InsertOnSubmit(linha);
                    db.SubmitChanges();
                    return 0;
                };
                var ano = new AnoAgricolaEntity { AnoFormatado = "2025/2026", DataInicial = new DateTime(2025, 7, 1), DataFinal = new DateTime(2026, 6, 30) };
                var fazenda = new Fazenda { IdEmpresa = 1, Nome = "Fazenda Boa Vista", IdUnidadeDeNegocio = 3, Ativa = 1 };
                var soja = new CulturaEntity { Nome = "SOJA", Ativo = true };
                var milho = new CulturaEntity { Nome = "MILHO", Ativo = true };
                var conta = new ContaContabilEntity { Nome = "SEMENTES E FERTILIZANTES", CodigoReduzido = 501, Grau = 5 };
                grava(new BasicEntity[] { ano, fazenda, soja, milho, conta });
                // Upserts two system parameters. Nothing is submitted here; the values reach the
                // database with the next batch's SubmitChanges on the same context.
                foreach (var parametro in new Dictionary<string, string> { { "ID_UNIDADE_DE_MEDIDA_DE_LAVOURA", "4" }, { "UNIDADE_DE_AREA", "ha" } })
                {
                    var entity = db.GetTable<ParametroDeSistemaEntity>().FirstOrDefault(p => p.Nome == parametro.Key);
                    if (entity == null)
                        db.GetTable<ParametroDeSistemaEntity>().InsertOnSubmit(entity = new ParametroDeSistemaEntity { Nome = parametro.Key });
                    entity.Valor = parametro.Value;
                }
                var t1 = new Talhao { IdAnoAgricola = ano.Id, IdFazenda = fazenda.Id, Codigo = "T1", Nome = "Norte", AreaUtil = 40m };
                var t2 = new Talhao { IdAnoAgricola = ano.Id, IdFazenda = fazenda.Id, Codigo = "T2", Nome = "Sul", AreaUtil = 32m };
                // Only soybean gets a variety, so corn has none (checked in CadastroDeVariedades).
                var variedade = new VariedadeEntity { Nome = "BRS 284", IdCultura = soja.Id, Ativo = true, Ciclo = 120 };
                var grupo = new GrupoDeEstoqueEntity { Nome = "INSUMOS", IdContaContabil = conta.Id };
                // The budget version ties the year to the VERÃO season, the same season as the
                // four fields.
                var versao = new VersaoDeOrcamentoAgricolaEntity { IdAnoAgricola = ano.Id, Safra = "VERÃO" };
                // The phases are inserted with sequence 2 before sequence 1, so the phase list
                // test shows that listing orders by sequence, not by insertion.
                grava(new BasicEntity[] { t1, t2, variedade, grupo, versao,
                    new FaseDeCulturaEntity { IdCultura = soja.Id, Sequencia = 2, Nome = "COLHEITA" },
                    new FaseDeCulturaEntity { IdCultura = soja.Id, Sequencia = 1, Nome = "PLANTIO" },
                    new EtapaDeProducaoEntity { Nome = "PREPARO DO SOLO" } });
                var semente = new ItemDeEstoqueEntity { Nome = "SEMENTE DE SOJA", Ativo = true, IdTipo = 1, IdUnidade = 1, IdGrupoDeEstoque = grupo.Id };
                var adubo = new ItemDeEstoqueEntity { Nome = "ADUBO NPK", Ativo = true, IdTipo = 1, IdUnidade = 1, IdGrupoDeEstoque = grupo.Id };
                // Every field it builds is soybean of the one variety in the VERÃO season; only
                // the plot, area, active flag and harvested percentage vary.
                Func<Talhao, decimal, bool, decimal, Lavoura> lavoura = (talhao, area, ativa, colhida) => new Lavoura
                {
                    IdAnoAgricola = ano.Id, Safra = "VERÃO", IdFazenda = fazenda.Id, IdTalhao = talhao.Id, IdCentroDeCusto = 1, Area = area,
                    IdCultura = soja.Id, IdVariedade = variedade.Id, IdEmpresa = 1, Situacao = ativa, PercentagemColhida = colhida
                };
                // Per plot: T1 carries 30 + 5 = 35 of its 40 ha, leaving 5 free; T2 carries 20 +
                // 10 = 30 of 32, leaving 2. The inactive L3 still counts as planted.
                var lavouras = new[] { lavoura(t1, 30m, true, 0m), lavoura(t2, 20m, true, 100m), lavoura(t1, 5m, false, 0m), lavoura(t2, 10m, true, 40m) };
                grava(new BasicEntity[] { semente, adubo }.Concat(lavouras).ToArray());
                // The weighing needs L4's id, so it goes in a batch after the fields are saved. It
                // links L4 to scale 7.
                grava(new BasicEntity[] { new PesagemEntity { IdBalanca = 7, NumeroDoTicket = 1, DataEHoraDaEntrada = DateTime.Today, PesoNaEntrada = 30000m, IdLavoura = lavouras[3].Id } });

                Ano = ano.Id; Fazenda = fazenda.Id; T1 = t1.Id; T2 = t2.Id; Soja = soja.Id; Milho = milho.Id; Variedade = variedade.Id;
                Conta = conta.Id; Semente = semente.Id; Adubo = adubo.Id; Versao = versao.Id;
                L1 = lavouras[0].Id; L2 = lavouras[1].Id; L3 = lavouras[2].Id; L4 = lavouras[3].Id;
            }
            finally
            {
                // Closes the seed's unit of work whether or not seeding succeeded.
                WorkingUnit.FinalizeWork();
            }

            // The administrator the schema seeds in a fresh database.
            var administrador = new UsuarioBO { Id = 1, Nome = "ADMINISTRADOR", IdPerfil = 1 };
            // Created after the unit of work is closed, against the same database name.
            Sessao = SessionController.CreateSession(Banco, administrador, new CredenciaisDeUsuario { NomeDoComputadorCliente = "TESTE" }).SessionId;
        }
    }

    /// <summary>
    /// The jobs of PlanejamentoAgricolaAPIService, called as the REST host calls them, and
    /// the rules they rest on.
    /// </summary>
    public class PlanejamentoAgricolaAPITests : IClassFixture<BancoDePlanejamentoFixture>
    {
        /// <summary>
        /// xUnit passes one fixture instance to every test in the class, so the seeded ids and the
        /// session are shared.
        /// </summary>
        private readonly BancoDePlanejamentoFixture f;
        /// <summary>
        /// xUnit builds a new test-class instance for each test, so each test gets its own service
        /// object.
        /// </summary>
        private readonly PlanejamentoAgricolaAPIService servico = new PlanejamentoAgricolaAPIService();

        public PlanejamentoAgricolaAPITests(BancoDePlanejamentoFixture fixture)
        {
            f = fixture;
        }

        /// <summary>
        /// Builds a request body the way the host receives it: the object serialized to JSON and
        /// encoded as UTF-8 in a readable stream.
        /// </summary>
        private static Stream corpo(object conteudo) => new MemoryStream(Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(conteudo)));

        /// <summary>
        /// Fails the test with the service's message when the call did not succeed. Otherwise it
        /// deserializes the JSON in Dados into T; a null payload gives null.
        /// </summary>
        private static T dados<T>(ApiResponseDTO resposta)
        {
            Assert.True(resposta.IsSucesso, resposta.Mensagem);
            return JsonConvert.DeserializeObject<T>(resposta.Dados);
        }

        /// <summary>
        /// Asserts the call failed and returns its message, so the caller can compare the exact
        /// text.
        /// </summary>
        private static string erro(ApiResponseDTO resposta)
        {
            Assert.False(resposta.IsSucesso);
            return resposta.Mensagem;
        }

        /// <summary>
        /// Opens its own unit of work on the test database and loads all audit rows for one screen
        /// name. ToList materializes them before the finally closes the unit.
        /// </summary>
        private static List<TransacaoRealizadaEntity> auditoria(string tela)
        {
            try
            {
                WorkingUnit.InitWithoutSession(BancoDePlanejamentoFixture.Banco);
                return WorkingUnit.GetDb().GetTable<TransacaoRealizadaEntity>().Where(t => t.Tela == tela).ToList();
            }
            finally
            {
                WorkingUnit.FinalizeWork();
            }
        }

        [Fact]
        public void SalvaLavouraNovaComSeuCentroDeCustoEAConsultaParaEdicao()
        {
            // No variety is given, and a different season and crop are used, so the new field
            // stays out of the soybean VERÃO lists used by other tests.
            var lavoura = new EditaLavouraDTO.LavouraDTO
            {
                IdAnoAgricola = f.Ano, Safra = "SAFRINHA", IdEmpresa = 1, IdFazenda = f.Fazenda, IdTalhao = f.T2, IdCultura = f.Milho,
                Area = 12.5m, Ordem = 2, Populacao = 60000, Pms = 300, Situacao = true, DataDePlantioInicial = new DateTime(2026, 2, 10)
            };
            // The new field's id comes back inside an IdentificadorDTO.
            var id = dados<IdentificadorDTO>(servico.SalvaLavoura(f.Sessao, corpo(new EditaLavouraDTO { Lavoura = lavoura }))).Id;

            var lida = dados<EditaLavouraDTO>(servico.ConsultaEditaLavoura(f.Sessao, id.ToString())).Lavoura;
            // Comparing two object arrays checks all the fields at once. The variety that was
            // never set reads back as 0.
            Assert.Equal(new object[] { id, 12.5m, "SAFRINHA", f.Milho, 0, 60000, new DateTime(2026, 2, 10) },
                         new object[] { lida.IdLavoura, lida.Area, lida.Safra, lida.IdCultura, lida.IdVariedade, lida.Populacao, lida.DataDePlantioInicial });
            Assert.Contains(auditoria("LAVOURAS"), t => t.IdOrigem == id && t.Acao == "INCLUSÃO");
            // Saving the new field also writes exactly one cost-centre inclusion to the audit.
            Assert.Single(auditoria("CENTROS DE CUSTOS"), t => t.Acao == "INCLUSÃO");

            // An update of a field keeps its id; a field that does not exist is refused.
            lida.Area = 14m;
            // Saving the DTO that was read back, id included, takes the update path.
            Assert.Equal(id, dados<IdentificadorDTO>(servico.SalvaLavoura(f.Sessao, corpo(new EditaLavouraDTO { Lavoura = lida }))).Id);
            Assert.Equal(14m, dados<EditaLavouraDTO>(servico.ConsultaEditaLavoura(f.Sessao, id.ToString())).Lavoura.Area);
            // Adding 1000 gives an id that no row created in this database has.
            lida.IdLavoura = id + 1000;
            Assert.Equal("Lavoura não encontrada!", erro(servico.SalvaLavoura(f.Sessao, corpo(new EditaLavouraDTO { Lavoura = lida }))));
        }

        [Fact]
        public void ListasDeLavourasPorAnoECulturaAtivasAColherEParaPesagem()
        {
            // Projects a successful list response to its field ids.
            Func<ApiResponseDTO, int[]> ids = r => dados<List<LavouraProxy>>(r).Select(l => l.Id).ToArray();

            // Listing by year and crop includes the inactive L3. Both sides are sorted, so the
            // service's own order does not matter here.
            Assert.Equal(new[] { f.L1, f.L3, f.L2, f.L4 }.OrderBy(i => i), ids(servico.ListaLavourasDoAnoECultura(f.Sessao, f.Ano.ToString(), f.Soja.ToString())).OrderBy(i => i));
            // Active fields leave out L3.
            Assert.Equal(new[] { f.L1, f.L2, f.L4 }.OrderBy(i => i), ids(servico.ListaLavourasAtivasDaCultura(f.Sessao, f.Soja.ToString())).OrderBy(i => i));
            // Fields still to harvest also leave out L2, which is 100% harvested. L4, at 40%,
            // stays.
            Assert.Equal(new[] { f.L1, f.L4 }.OrderBy(i => i), ids(servico.ListaLavourasAColherDaCultura(f.Sessao, f.Soja.ToString())).OrderBy(i => i));
            // The field already weighed on scale 7 comes first.
            Assert.Equal(f.L4, ids(servico.ListaLavourasParaPesagem(f.Sessao, "7")).First());

            // Description format: farm, plot code, crop, variety and area with two decimals.
            var l1 = dados<List<LavouraProxy>>(servico.ListaLavourasAColherDaCultura(f.Sessao, f.Soja.ToString())).Single(l => l.Id == f.L1);
            // The Replace makes the check pass whether the area was formatted with a dot or a
            // comma as decimal separator.
            Assert.Equal("Fazenda Boa Vista - T1 SOJA BRS 284 (30,00 ha)", l1.Descricao.Replace("30.00", "30,00"));
        }

        [Fact]
        public void PlanilhaDeCustosVariaveisGravaLeEAlimentaOOrcamento()
        {
            // The sheet is built for one budget version and one ledger account.
            var filtro = new FiltroOrcamentoAgricolaDTO { IdVersao = f.Versao, IdContaContabil = f.Conta };
            var planilha = dados<CustosVariaveisDTO>(servico.ListaCustosVariaveis(f.Sessao, corpo(filtro)));
            // Columns: the account's inputs by name; rows: the season's fields.
            Assert.Equal(new int?[] { f.Adubo, f.Semente }, planilha.Colunas.Select(c => c.IdItemDeEstoque));
            Assert.Equal(new[] { f.L1, f.L2, f.L3, f.L4 }.OrderBy(i => i), planilha.Itens.Select(i => i.IdLavoura).OrderBy(i => i));

            // The seed is priced at 10 and the fertilizer at 4.
            planilha.Colunas.ForEach(c => c.Preco = c.IdItemDeEstoque == f.Semente ? 10m : 4m);
            Func<int, CustosVariaveisDTO.ItemDTO> linha = id => planilha.Itens.Single(i => i.IdLavoura == id);
            // Coefficients line up with the columns by position: nothing for the fertilizer, 2 for
            // the seed.
            linha(f.L1).Coeficientes = new List<decimal?> { null, 2m };      // 2 x 10 x 30 = 600
            linha(f.L4).AreaInformada = 8m;                                   // area only
            Assert.True(servico.SalvaCustosVariaveis(f.Sessao, corpo(planilha)).IsSucesso);

            var lida = dados<CustosVariaveisDTO>(servico.ListaCustosVariaveis(f.Sessao, corpo(filtro)));
            Assert.Equal(new decimal?[] { null, 2m }, lida.Itens.Single(i => i.IdLavoura == f.L1).Coeficientes);
            Assert.Equal(8m, lida.Itens.Single(i => i.IdLavoura == f.L4).AreaInformada);
            // L1 never set an area, yet it reads back 30, its field's area.
            Assert.Equal(30m, lida.Itens.Single(i => i.IdLavoura == f.L1).AreaInformada);
            Assert.Equal(2, auditoria("PLANILHA DE CUSTOS VARIÁVEIS").Count);   // one row per saved cell

            var orcamento = dados<OrcamentoAgricolaDTO>(servico.ConsultaOrcamentoAgricola(f.Sessao, corpo(new FiltroOrcamentoAgricolaDTO { IdVersao = f.Versao })));
            var orcamentoL1 = orcamento.Lavouras.Single(l => l.IdLavoura == f.L1);
            // L1's cost per area is 600 / 30 = 20. The version total is also 600, so L4's
            // area-only row adds nothing.
            Assert.Equal(new[] { 600m, 20m, 600m }, new[] { orcamentoL1.CustoTotal, orcamentoL1.CustoPorUnidadeDeArea, orcamento.CustoTotal });
            Assert.Equal("SEMENTES E FERTILIZANTES", orcamentoL1.Contas.Single().NomeDaConta);

            // A cleared cell deletes its row.
            lida.Colunas.ForEach(c => c.Preco = 1m);
            // Setting every coefficient of L1 back to null leaves the version with no cost at all.
            lida.Itens.Single(i => i.IdLavoura == f.L1).Coeficientes = new List<decimal?> { null, null };
            Assert.True(servico.SalvaCustosVariaveis(f.Sessao, corpo(lida)).IsSucesso);
            Assert.Equal(0m, dados<OrcamentoAgricolaDTO>(servico.ConsultaOrcamentoAgricola(f.Sessao, corpo(new FiltroOrcamentoAgricolaDTO { IdVersao = f.Versao }))).CustoTotal);
        }

        [Fact]
        public void PlanilhaRecusadaVoltaAtrasEVersaoInexistenteERecusada()
        {
            // A different account id from the previous test, so this test starts from an empty
            // sheet.
            var filtro = new FiltroOrcamentoAgricolaDTO { IdVersao = f.Versao, IdContaContabil = f.Conta + 1 };
            // A row with fewer coefficients than the columns aborts the whole save.
            var planilha = new CustosVariaveisDTO
            {
                IdContaContabil = f.Conta + 1, IdVersao = f.Versao,
                Colunas = new List<CustosVariaveisDTO.ColunaDTO> { new CustosVariaveisDTO.ColunaDTO { Index = 0, IdItemDeEstoque = f.Adubo, Preco = 1m }, new CustosVariaveisDTO.ColunaDTO { Index = 1, IdItemDeEstoque = f.Semente, Preco = 1m } },
                Itens = new List<CustosVariaveisDTO.ItemDTO>
                {
                    new CustosVariaveisDTO.ItemDTO { IdLavoura = f.L1, AreaDaLavoura = 30m, AreaInformada = 30m, Coeficientes = new List<decimal?> { 1m, 1m } },
                    new CustosVariaveisDTO.ItemDTO { IdLavoura = f.L2, AreaDaLavoura = 20m, AreaInformada = 20m, Coeficientes = new List<decimal?> { 1m } }
                }
            };
            // L2 supplies one coefficient for two columns, so the save fails.
            Assert.False(servico.SalvaCustosVariaveis(f.Sessao, corpo(planilha)).IsSucesso);
            // L1's valid row was not kept either: every cell of the sheet reads back empty.
            Assert.All(dados<CustosVariaveisDTO>(servico.ListaCustosVariaveis(f.Sessao, corpo(filtro))).Itens, i => Assert.All(i.Coeficientes, Assert.Null));

            // Adding 100 gives a version id that does not exist; both the sheet and the budget
            // query refuse it with the same message.
            filtro.IdVersao = f.Versao + 100;
            Assert.Equal("Versão de orçamento não encontrada!", erro(servico.ListaCustosVariaveis(f.Sessao, corpo(filtro))));
            Assert.Equal("Versão de orçamento não encontrada!", erro(servico.ConsultaOrcamentoAgricola(f.Sessao, corpo(filtro))));
        }

        [Fact]
        public void PrecosDeInsumosDaVersaoGravamLeemEPrecoZeroExclui()
        {
            // Reads the account's input prices for the seeded year in the VERÃO season.
            Func<PrecosParaOrcamentoDTO> consulta = () => dados<PrecosParaOrcamentoDTO>(servico.ConsultaPrecosParaOrcamento(f.Sessao, f.Conta.ToString(), f.Ano.ToString(), "VERÃO"));
            // Before any save, both inputs are listed with price 0.
            Assert.Equal(new[] { 0m, 0m }, consulta().Itens.Select(i => i.Preco));

            Func<decimal, decimal, ApiResponseDTO> salva = (semente, adubo) => servico.SalvaPrecosParaOrcamento(f.Sessao, corpo(new PrecosParaOrcamentoDTO
            {
                IdContaContabil = f.Conta, IdVersaoDeOrcamento = f.Versao,
                Itens = new List<PrecosParaOrcamentoDTO.ItemDTO> { new PrecosParaOrcamentoDTO.ItemDTO { IdItem = f.Semente, Preco = semente }, new PrecosParaOrcamentoDTO.ItemDTO { IdItem = f.Adubo, Preco = adubo } }
            }));
            Assert.True(salva(12.5m, 3m).IsSucesso);
            // Items come back sorted by name, so the fertilizer is first and its price comes first
            // in the next check.
            Assert.Equal(new[] { "ADUBO NPK", "SEMENTE DE SOJA" }, consulta().Itens.Select(i => i.Nome));
            Assert.Equal(new[] { 3m, 12.5m }, consulta().Itens.Select(i => i.Preco));
            // A price of 0 for the fertilizer removes its stored price, and it reads back as 0
            // again.
            Assert.True(salva(13m, 0m).IsSucesso);
            Assert.Equal(new[] { 0m, 13m }, consulta().Itens.Select(i => i.Preco));
            Assert.Equal(2, auditoria("COMPOSIÇÃO DE CONTA DE INSUMO").Count);
            // Other season: no prices.
            Assert.All(dados<PrecosParaOrcamentoDTO>(servico.ConsultaPrecosParaOrcamento(f.Sessao, f.Conta.ToString(), f.Ano.ToString(), "INVERNO")).Itens, i => Assert.Equal(0m, i.Preco));

            // A version that does not exist is refused.
            Assert.False(servico.SalvaPrecosParaOrcamento(f.Sessao, corpo(new PrecosParaOrcamentoDTO { IdContaContabil = f.Conta, IdVersaoDeOrcamento = f.Versao + 100, Itens = new List<PrecosParaOrcamentoDTO.ItemDTO>() })).IsSucesso);
        }

        [Fact]
        public void CadastroDeVariedades()
        {
            // New variety, created for soybean, so it joins the seeded one in the soybean list.
            var id = dados<IdentificadorDTO>(servico.SalvaVariedade(f.Sessao, corpo(new VariedadeDTO { Nome = "NS 5959", IdCultura = f.Soja, Ativo = true, Ciclo = 110, Cor = "VERDE" }))).Id;
            Assert.Contains(dados<List<VariedadeDTO>>(servico.ListaVariedades(f.Sessao)), v => v.Id == id);
            // Varieties of one crop come back sorted by name.
            Assert.Equal(new[] { "BRS 284", "NS 5959" }, dados<List<VariedadeDTO>>(servico.ListaVariedadesDaCultura(f.Sessao, f.Soja.ToString())).Select(v => v.Nome));
            Assert.Empty(dados<List<VariedadeDTO>>(servico.ListaVariedadesDaCultura(f.Sessao, f.Milho.ToString())));

            var variedade = dados<VariedadeDTO>(servico.ConsultaVariedade(f.Sessao, id.ToString()));
            variedade.Ciclo = 115;
            Assert.True(servico.SalvaVariedade(f.Sessao, corpo(variedade)).IsSucesso);
            Assert.Equal(115, dados<VariedadeDTO>(servico.ConsultaVariedade(f.Sessao, id.ToString())).Ciclo);

            // The body is the bare id, serialized as a JSON number.
            Assert.True(servico.ExcluiVariedade(f.Sessao, corpo(id)).IsSucesso);
            // Looking up a deleted variety still succeeds, but its payload is null.
            Assert.Null(dados<VariedadeDTO>(servico.ConsultaVariedade(f.Sessao, id.ToString())));
            // Each of the three saves left one audit row for this variety, in the order they
            // happened.
            Assert.Equal(new[] { "INCLUSÃO", "ALTERAÇÃO", "EXCLUSÃO" }, auditoria("VARIEDADES").Where(t => t.IdOrigem == id).Select(t => t.Acao));
        }

        [Fact]
        public void VariedadeInexistenteOuEmUsoERecusada()
        {
            // A non-zero id that matches no row is refused, not inserted.
            Assert.Equal("Variedade não encontrada!", erro(servico.SalvaVariedade(f.Sessao, corpo(new VariedadeDTO { Id = f.Variedade + 1000, Nome = "X", IdCultura = f.Soja }))));
            Assert.Equal("Variedade não encontrada!", erro(servico.ExcluiVariedade(f.Sessao, corpo(f.Variedade + 1000))));
            // The fields still name it.
            Assert.False(servico.ExcluiVariedade(f.Sessao, corpo(f.Variedade)).IsSucesso);
            // The refused delete left the seeded variety in place.
            Assert.NotNull(dados<VariedadeDTO>(servico.ConsultaVariedade(f.Sessao, f.Variedade.ToString())));
        }

        [Fact]
        public void CadastroDeOperacoesAgricolas()
        {
            var id = dados<IdentificadorDTO>(servico.SalvaOperacaoAgricola(f.Sessao, corpo(new OperacaoAgricolaDTO { Nome = "SEMEADURA", IdUnidadeDeMedida = 4, Ativa = true }))).Id;
            Assert.Contains(dados<List<OperacaoAgricolaDTO>>(servico.ListaOperacoesAgricolas(f.Sessao)), o => o.Id == id && o.Nome == "SEMEADURA");

            // Reading the operation back gives a DTO with its id, so the next save updates it.
            var operacao = dados<OperacaoAgricolaDTO>(servico.ConsultaOperacaoAgricola(f.Sessao, id.ToString()));
            operacao.Ativa = false;
            Assert.True(servico.SalvaOperacaoAgricola(f.Sessao, corpo(operacao)).IsSucesso);
            Assert.False(dados<OperacaoAgricolaDTO>(servico.ConsultaOperacaoAgricola(f.Sessao, id.ToString())).Ativa);

            Assert.True(servico.ExcluiOperacaoAgricola(f.Sessao, corpo(id)).IsSucesso);
            // As with varieties, a deleted operation reads back as a successful null.
            Assert.Null(dados<OperacaoAgricolaDTO>(servico.ConsultaOperacaoAgricola(f.Sessao, id.ToString())));
            Assert.Equal(new[] { "INCLUSÃO", "ALTERAÇÃO", "EXCLUSÃO" }, auditoria("OPERAÇÕES AGRÍCOLAS").Where(t => t.IdOrigem == id).Select(t => t.Acao));
        }

        [Fact]
        public void OperacaoComNomeRepetidoInexistenteOuEmUsoNumContratoERecusada()
        {
            var id = dados<IdentificadorDTO>(servico.SalvaOperacaoAgricola(f.Sessao, corpo(new OperacaoAgricolaDTO { Nome = "COLHEITA MECANIZADA", IdUnidadeDeMedida = 4, Ativa = true }))).Id;
            // The name alone makes it a duplicate; a different unit of measure does not help.
            Assert.Equal("Já existe uma operação agrícola com este nome!", erro(servico.SalvaOperacaoAgricola(f.Sessao, corpo(new OperacaoAgricolaDTO { Nome = "COLHEITA MECANIZADA", IdUnidadeDeMedida = 1 }))));
            Assert.Equal("Operação não encontrada!", erro(servico.SalvaOperacaoAgricola(f.Sessao, corpo(new OperacaoAgricolaDTO { Id = id + 1000, Nome = "OUTRA" }))));
            Assert.Equal("Operação não encontrada!", erro(servico.ExcluiOperacaoAgricola(f.Sessao, corpo(id + 1000))));

            try
            {
                // The contract rows are written straight through the data context. The contract is
                // submitted first so that its id exists for the operation line that uses it.
                WorkingUnit.InitWithoutSession(BancoDePlanejamentoFixture.Banco);
                var db = WorkingUnit.GetDb();
                var contrato = new ContratoDeServicoAgricolaEntity { IdEmpresa = 1, IdFornecedor = 1, DataInicio = new DateTime(2026, 1, 1), DataTermino = new DateTime(2026, 12, 31) };
                db.GetTable<ContratoDeServicoAgricolaEntity>().InsertOnSubmit(contrato);
                db.SubmitChanges();
                db.GetTable<OperacaoDeContratoDeServicoAgricolaEntity>().InsertOnSubmit(new OperacaoDeContratoDeServicoAgricolaEntity { IdContratoDeServicoAgricola = contrato.Id, IdOperacaoAgricola = id, IdCultura = f.Soja, IdUnidadeDeMedida = 4, Quantidade = 10m, Valor = 5m, ValorTotal = 50m });
                db.SubmitChanges();
            }
            finally
            {
                WorkingUnit.FinalizeWork();
            }
            // An operation used in a contract line cannot be deleted; the message mentions
            // contracts.
            Assert.Contains("contratos", erro(servico.ExcluiOperacaoAgricola(f.Sessao, corpo(id))));
            Assert.NotNull(dados<OperacaoAgricolaDTO>(servico.ConsultaOperacaoAgricola(f.Sessao, id.ToString())));
        }

        [Fact]
        public void FasesDasCulturasNaOrdemDoCicloEEtapasDeProducao()
        {
            // Only soybean has phases, listed in cycle order even though sequence 2 was stored
            // first.
            Assert.Equal(new[] { "SOJA 1 PLANTIO", "SOJA 2 COLHEITA" },
                         dados<List<FaseDeCulturaDTO>>(servico.ListaFasesDasCulturas(f.Sessao)).Select(x => x.NomeDaCultura + " " + x.Sequencia + " " + x.Nome));
            Assert.Contains(dados<List<EtapaDeProducaoDTO>>(servico.ListaEtapasDeProducao(f.Sessao)), e => e.Nome == "PREPARO DO SOLO");
        }

        [Fact]
        public void AreaPlantadaPorTalhaoNaSafra()
        {
            var areas = dados<AreaPlantadaPorTalhaoDTO>(servico.ListaAreaPlantadaPorTalhao(f.Sessao, f.Ano.ToString(), "VERÃO", f.Fazenda.ToString()));
            // Rounding to whole numbers keeps the check independent of the decimal scale: T1 35
            // planted, 5 free; T2 30 planted, 2 free.
            Assert.Equal(new[] { "T1:35:5", "T2:30:2" }, areas.Talhoes.Select(t => t.Codigo + ":" + decimal.Round(t.AreaPlantada, 0) + ":" + decimal.Round(t.AreaLivre, 0)));
            // No field is in the INVERNO season, so every plot shows nothing planted there.
            Assert.All(dados<AreaPlantadaPorTalhaoDTO>(servico.ListaAreaPlantadaPorTalhao(f.Sessao, f.Ano.ToString(), "INVERNO", f.Fazenda.ToString())).Talhoes, t => Assert.Equal(0m, t.AreaPlantada));
        }

        [Fact]
        public void SessaoInvalidaVoltaComoErroNasLeiturasESobeNasGravacoes()
        {
            // A read with an unknown session comes back as a failed response.
            Assert.False(servico.ListaVariedades("sessao-inexistente").IsSucesso);
            // A save with an unknown session throws to the caller instead.
            Assert.ThrowsAny<Exception>(() => servico.SalvaVariedade("sessao-inexistente", corpo(new VariedadeDTO())));
            // ListaOperacoesAgricolas has no catch: the error reaches the host.
            Assert.ThrowsAny<Exception>(() => servico.ListaOperacoesAgricolas("sessao-inexistente"));
        }
    }
}
