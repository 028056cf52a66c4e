/*
 * Drives the packing service end to end against one shared test database, calling its methods with
 * a session id and JSON bodies the way the REST host does. The fixture builds the database once
 * per test class, then stores the ids of everything it created and a session for later calls. Each
 * test composes orders, raw-material entries, pallets and reports through a few helpers, then
 * checks the service's replies. Some tests also open their own data context to inspect stock
 * movements and accounting entries directly. Every test shares the same database, so each works on
 * orders it creates itself, mostly on dates no other test uses.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Constants.VO;
using DataAccess.Context;
using DataAccess.Entity;
using DataTransfer.DTO;
using Domain.Administracao;
using Domain.entity;
using Domain.Estoques;
using Newtonsoft.Json;
using VeldeVik.services;
using Xunit;

namespace Tests.PackingAPI
{
    /// <summary>
    /// A fresh database with one packing house (its cost centre and storage location), a field of
    /// the 2025/2026 year with the grape's estimated cost, grapes (fruit), boxes (packaging, 1,000 in
    /// stock at the packaging location) and the packed grape with a 10 kg technical sheet of one box;
    /// two packers; and a session of the administrator the schema seeds.
    /// </summary>
    public class BancoDePackingAPIFixture
    {
        public const string Banco = "TESTE_PACKING_API";
        public readonly string Sessao;
        /// <summary>
        /// Ids of the seeded records, read by the tests instead of fixed numbers, since the
        /// database assigns them on insert.
        /// </summary>
        public readonly int Packing, LocalPacking, LocalEmbalagens, Lavoura, Uva, Caixa, UvaEmbalada, Ficha, Maria, Ana, Variedade;

        public BancoDePackingAPIFixture()
        {
            // Relative paths used during setup then resolve against the folder holding the test
            // binaries.
            Environment.CurrentDirectory = AppDomain.CurrentDomain.BaseDirectory;
            string pasta = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "BancosDeTeste");
            // Deleting every file whose name starts with the database name means each run builds
            // the database from an empty state rather than reusing rows from an earlier run.
            if (Directory.Exists(pasta))
                foreach (string arquivo in Directory.GetFiles(pasta, Banco + "*"))
                    File.Delete(arquivo);
            // Must run before the working unit is opened, because the inserts below need the
            // tables to exist.
            AppDataContext.CheckSchemas();
            try
            {
                // Opens a unit of work on the test database without a user session; the finally
                // block closes it even if an insert throws.
                WorkingUnit.InitWithoutSession(Banco);
                var db = WorkingUnit.GetDb();
                // Inserts a batch into the table matching each entity's runtime type and submits
                // it at once, so the ids of that batch are assigned before the next batch refers
                // to them.
                Action<BasicEntity[]> grava = linhas =>
                {
                    foreach (var linha in linhas)
                        db.GetTable(linha.GetType()).InsertOnSubmit(linha);
                    db.SubmitChanges();
                };
                var estoque = new ContaContabilEntity { Nome = "ESTOQUES", CodigoReduzido = 110, Grau = 5 };
                var custo = new ContaContabilEntity { Nome = "CUSTOS DE PRODUÇÃO", CodigoReduzido = 410, Grau = 5 };
                var ano = new AnoAgricolaEntity { AnoFormatado = "2025/2026", DataInicial = new DateTime(2025, 7, 1), DataFinal = new DateTime(2026, 6, 30) };
                var centro = new CentroDeCustoEntity { Nome = "PACKING NORTE", Ativo = true, IdUnidade = 3 };
                var localPacking = new LocalDeArmazenagemEntity { Nome = "CÂMARA FRIA", Ativo = true, IdEmpresa = 1 };
                var localEmbalagens = new LocalDeArmazenagemEntity { Nome = "ALMOXARIFADO", Ativo = true, IdEmpresa = 1 };
                var fazenda = new Fazenda { IdEmpresa = 1, Nome = "Fazenda Vale", IdUnidadeDeNegocio = 3, Ativa = 1 };
                var uva = new CulturaEntity { Nome = "UVA", Ativo = true };
                // First batch: rows that depend on nothing else; their ids are read by the second
                // batch.
                grava(new BasicEntity[] { estoque, custo, ano, centro, localPacking, localEmbalagens, fazenda, uva });
                // Needs estoque.Id and custo.Id, which exist only because the previous batch was
                // already submitted.
                var grupo = new GrupoDeEstoqueEntity { Nome = "FRUTAS E EMBALAGENS", IdContaContabil = estoque.Id, IdCustoDespesa = custo.Id };
                var talhao = new Talhao { IdAnoAgricola = ano.Id, IdFazenda = fazenda.Id, Codigo = "P07", Nome = "Parreiral 7", AreaUtil = 8m };
                var variedade = new VariedadeEntity { Nome = "THOMPSON", IdCultura = uva.Id, Ativo = true, Ciclo = 110 };
                // The packing house points to the cold-room location, so raw material and packed
                // product are expected to move there, as the entry and pallet tests check.
                var packing = new PackingHouseEntity { Nome = "PACKING NORTE", Sigla = "PN", IdEmpresa = 1, IdUnidadeDeNegocio = 3, IdCentroDeCustos = centro.Id, Ativa = true, IdLocalDeArmazenagem = localPacking.Id };
                grava(new BasicEntity[] { grupo, talhao, variedade, packing });
                // The grape is typed as an orchard product and the packed grape as a packing-house
                // product; the box keeps a plain type id.
                var itens = new[]
                {
                    new ItemDeEstoqueEntity { Nome = "UVA THOMPSON", Ativo = true, IdTipo = TipoDeEstoqueVO.ProdutoDaFruticultura.Id, IdUnidade = 1, IdGrupoDeEstoque = grupo.Id },
                    new ItemDeEstoqueEntity { Nome = "CAIXA 10 KG", Ativo = true, IdTipo = 1, IdUnidade = 1, IdGrupoDeEstoque = grupo.Id },
                    new ItemDeEstoqueEntity { Nome = "UVA THOMPSON EMBALADA", Ativo = true, IdTipo = TipoDeEstoqueVO.ProdutoDePackingHouse.Id, IdUnidade = 1, IdGrupoDeEstoque = grupo.Id }
                };
                // The field of plot P07 in the 2025/2026 year and the 2026 harvest; orders name it
                // as their origin field.
                var lavoura = new Lavoura
                {
                    IdAnoAgricola = ano.Id, Safra = "2026", IdFazenda = fazenda.Id, IdTalhao = talhao.Id, IdCentroDeCusto = centro.Id, Area = 8m,
                    IdCultura = uva.Id, IdVariedade = variedade.Id, IdEmpresa = 1, Situacao = true
                };
                grava(itens.Concat(new BasicEntity[] { lavoura }).ToArray());
                // Packed grape with 10 kg net per box, the weight the pallet tests multiply by the
                // box count.
                var ficha = new FichaTecnicaPackingEntity { Descricao = "THOMPSON 10 KG", IdProduto = itens[2].Id, PesoLiquido = 10m };
                // The estimated cost of 2 per kg for the grape in this year and harvest matches
                // the values checked later: 600 kg entered are worth 1,200, and 30 kg packed
                // consume 60.
                grava(new BasicEntity[] { ficha,
                    new CustoEstimadoDeProdutoAgricolaEntity { Id = 1, IdAnoAgricola = ano.Id, Safra = "2026", IdProduto = itens[0].Id, CustoUnitario = 2m },
                    new CategoriaDeProdutoPackingEntity { IdItemDeEstoque = itens[2].Id, Categoria = "PREMIUM", IdVariedade1 = variedade.Id } });
                // Maria and Ana belong to the packing house; tests use them as the packers who
                // scan boxes.
                var maria = new EmbaladeiraEntity { Nome = "MARIA", IdPackingHouse = packing.Id, IdFuncionario = 10 };
                var ana = new EmbaladeiraEntity { Nome = "ANA", IdPackingHouse = packing.Id, IdFuncionario = 11 };
                // One box per packed unit, so a pallet of n boxes draws n boxes from stock.
                grava(new BasicEntity[] { new ItemDeFichaTecnicaPackingEntity { IdFichaTecnica = ficha.Id, IdItemDeEstoque = itens[1].Id, Quantidade = 1m }, maria, ana });
                var repositorio = new Repositorio();
                // Puts 1,000 boxes at 1.50 each (1,000 × 1.5 = 1,500) into the packaging location
                // the orders use, so pallets can draw their boxes; three boxes then cost 4.50.
                repositorio.MovimentosDeEstoque.SalvaMovimento(new MovimentoDeEstoqueBO
                {
                    DataEHora = DateTime.Now, DataReferencia = new DateTime(2026, 1, 2), Historico = "COMPRA DE CAIXAS", IdItem = itens[1].Id, IdLocal = localEmbalagens.Id,
                    IdUnidadeDeMedida = 1, IdUnidadeDeVolume = 1, IdUsuario = 1, Multiplo = 1, Natureza = "ENTRADA", NumeroDeVolumes = 1, NumeroDocumento = "NF 1",
                    Origem = "Ajuste de estoque", IdOrigem = 1, Quantidade = 1000m, Valor = 1500m, CustoMedio = 1.5m, Repositorio = repositorio
                });
                // The movement is written only when the repository submits; without this the boxes
                // would have no balance.
                repositorio.SubmitChanges();

                // The ids are copied only after every batch was submitted, when all of them are
                // set.
                Packing = packing.Id; LocalPacking = localPacking.Id; LocalEmbalagens = localEmbalagens.Id; Lavoura = lavoura.Id; Variedade = variedade.Id;
                Uva = itens[0].Id; Caixa = itens[1].Id; UvaEmbalada = itens[2].Id; Ficha = ficha.Id; Maria = maria.Id; Ana = ana.Id;
            }
            finally
            {
                // Closing the unit of work here lets each later helper and service call open its
                // own.
                WorkingUnit.FinalizeWork();
            }
            // Stands for the administrator already in the schema; only the id, name and profile
            // are needed to open a session.
            var administrador = new UsuarioBO { Id = 1, Nome = "ADMINISTRADOR", IdPerfil = 1 };
            // Every service call in the tests passes this session id; a session id that was never
            // created is refused, as the last test shows.
            Sessao = SessionController.CreateSession(Banco, administrador, new CredenciaisDeUsuario { NomeDoComputadorCliente = "TESTE" }).SessionId;
        }
    }

    /// <summary>
    /// The jobs of PackingAPIService, called as the REST host calls them, and the rules
    /// they rest on.
    /// </summary>
    public class PackingAPITests : IClassFixture<BancoDePackingAPIFixture>
    {
        /// <summary>
        /// One fixture instance is shared by all tests in the class, so data written by one test
        /// stays visible to the others.
        /// </summary>
        private readonly BancoDePackingAPIFixture f;
        /// <summary>
        /// xUnit builds a new class instance for each test, so every test gets its own service
        /// object while sharing the database.
        /// </summary>
        private readonly PackingAPIService servico = new PackingAPIService();

        public PackingAPITests(BancoDePackingAPIFixture fixture)
        {
            f = fixture;
        }

        /// <summary>
        /// Serializes the body to UTF-8 JSON in a stream, the form in which the service methods
        /// receive request bodies.
        /// </summary>
        private static Stream corpo(object conteudo) => new MemoryStream(Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(conteudo)));

        /// <summary>
        /// Fails the test with the service's message when the call did not succeed; otherwise
        /// deserializes the JSON payload. A payload of null gives the default of T, which the
        /// lookup-after-delete checks rely on.
        /// </summary>
        private static T dados<T>(ApiResponseDTO resposta)
        {
            Assert.True(resposta.IsSucesso, resposta.Mensagem);
            return JsonConvert.DeserializeObject<T>(resposta.Dados);
        }

        /// <summary>
        /// The counterpart of dados for calls expected to fail: asserts failure and returns the
        /// message for comparison.
        /// </summary>
        private static string erro(ApiResponseDTO resposta)
        {
            Assert.False(resposta.IsSucesso);
            return resposta.Mensagem;
        }

        /// <summary>
        /// Opens its own unit of work to query the database directly, outside the service, and
        /// always closes it; the lambda must return a value even when it only writes.
        /// </summary>
        private static T le<T>(Func<AppDataContext, T> consulta)
        {
            try
            {
                WorkingUnit.InitWithoutSession(BancoDePackingAPIFixture.Banco);
                return consulta(WorkingUnit.GetDb());
            }
            finally
            {
                WorkingUnit.FinalizeWork();
            }
        }

        /// <summary>
        /// Creates an order for the seeded packing house with the first field as origin, the grape
        /// as input, the 10 kg sheet and the packaging location, and returns the id the service
        /// assigns.
        /// </summary>
        private int novaOrdem(DateTime data) => dados<IdentificadorDTO>(servico.SalvaOrdemDeProducao(f.Sessao, corpo(new OrdemDeProducaoPackingDTO
        {
            IdPackingHouse = f.Packing, IdLavouraDeOrigem1 = f.Lavoura, IdProduto = f.Uva, IdFichaTecnica1 = f.Ficha,
            IdLocalDeArmazenagemEmbalagens = f.LocalEmbalagens, DataDeLancamento = data
        }))).Id;

        /// <summary>
        /// Records the given net weight from the first field into the order, always dated
        /// 2026-02-01 with 20 containers.
        /// </summary>
        private void entrada(int idOrdem, int kg)
        {
            var resposta = servico.SalvaEntrada(f.Sessao, corpo(new EntradaDeMateriaPrimaPackingDTO
            {
                IdOrdemDeProducao = idOrdem, IdLavoura = f.Lavoura, DataDaEntrada = new DateTime(2026, 2, 1), NumeroDeContentores = 20, PesoLiquido = kg
            }));
            Assert.True(resposta.IsSucesso, resposta.Mensagem);
        }

        /// <summary>
        /// An order with 1,000 kg of grapes received and one pallet of the given boxes (ids
        /// reserved by the service) scanned on the day.
        /// </summary>
        private (int ordem, int pallet) ordemComPallet(DateTime dia, params int[] embaladeiras)
        {
            // The 1,000 kg entry gives the order grape to draw from when the pallet consumes 10 kg
            // per box.
            int ordem = novaOrdem(dia);
            entrada(ordem, 1000);
            // Reserves one box id per packer passed; the count goes as text, as in a URL segment.
            var ids = dados<List<int>>(servico.GeraIdsDeNovasCaixas(f.Sessao, embaladeiras.Length.ToString()));
            // Box i goes to packer i and is scanned at 8 + i hours on the day, so three packers
            // give scans at 08:00, 09:00 and 10:00.
            var pallet = new PalletDaProducaoPackingDTO
            {
                IdPackingHouse = f.Packing, IdOrdemDeProducao = ordem, IdFichaTecnica = f.Ficha, PesoDaFichaTecnica = 10m,
                CaixasDetalhadas = ids.Select((id, i) => new PalletDaProducaoPackingDTO.CaixaDTO { Id = id, IdEmbaladeira = embaladeiras[i], DataEHoraDaBipagem = dia.AddHours(8 + i) }).ToList()
            };
            // Returns the order together with the id the service gives the saved pallet.
            return (ordem, dados<IdentificadorDTO>(servico.SalvaPalletDaProducao(f.Sessao, corpo(pallet))).Id);
        }

        [Fact]
        public void ListaEConsultaPackingHouses()
        {
            // The list must contain the seeded house by id and name, and the lookup must return
            // the cold-room location set in the fixture.
            Assert.Contains(dados<List<PackingHouseDTO>>(servico.ListaPackingHouses(f.Sessao)), p => p.Id == f.Packing && p.Nome == "PACKING NORTE");
            Assert.Equal(f.LocalPacking, dados<PackingHouseDTO>(servico.ConsultaPackingHouse(f.Sessao, f.Packing.ToString())).IdLocalDeArmazenagem);
        }

        [Fact]
        public void EmbaladeiraSalvaConsultadaEExcluidaSoSemCaixas()
        {
            Assert.True(servico.SalvaEmbaladeira(f.Sessao, corpo(new EmbaladeiraDTO { Nome = "JULIA", IdPackingHouse = f.Packing, IdFuncionario = 30 })).IsSucesso);
            var julia = dados<List<EmbaladeiraDTO>>(servico.ListaEmbaladeiras(f.Sessao)).Single(e => e.Nome == "JULIA");
            Assert.Equal(30, dados<EmbaladeiraDTO>(servico.ConsultaEmbaladeira(f.Sessao, julia.Id.ToString())).IdFuncionario);
            // A nonzero id makes this an update of a record that does not exist, which is refused
            // with a message instead of creating it.
            Assert.Equal("Embaladeira não encontrada!", erro(servico.SalvaEmbaladeira(f.Sessao, corpo(new EmbaladeiraDTO { Id = 9999, Nome = "X", IdPackingHouse = f.Packing }))));

            // Julia scans one box on an order's pallet, which ties her to that order.
            ordemComPallet(new DateTime(2026, 2, 20), julia.Id);
            // The link created by the pallet blocks Julia's exclusion.
            Assert.Equal("Embaladeira(s) associada(s) a uma ordem de produção!", erro(servico.ExcluiEmbaladeiras(f.Sessao, corpo(new[] { julia.Id }))));
            // Lia never scans a box, so her exclusion must pass.
            Assert.True(servico.SalvaEmbaladeira(f.Sessao, corpo(new EmbaladeiraDTO { Nome = "LIA", IdPackingHouse = f.Packing })).IsSucesso);
            int lia = dados<List<EmbaladeiraDTO>>(servico.ListaEmbaladeiras(f.Sessao)).Single(e => e.Nome == "LIA").Id;
            Assert.True(servico.ExcluiEmbaladeiras(f.Sessao, corpo(new[] { lia })).IsSucesso);
            // After exclusion the lookup still succeeds but returns no packer.
            Assert.Null(dados<EmbaladeiraDTO>(servico.ConsultaEmbaladeira(f.Sessao, lia.ToString())));
        }

        [Fact]
        public void MetaDeProducaoSalvaListadaEExcluida()
        {
            // Uses 2027 so the target cannot be mistaken for any other test's data.
            Assert.True(servico.SalvaMetaDeProducao(f.Sessao, corpo(new MetaDeProducaoPackingDTO { DataInicial = new DateTime(2027, 1, 1), DataFinal = new DateTime(2027, 1, 31), ProducaoKg = 90000m })).IsSucesso);
            var meta = dados<List<MetaDeProducaoPackingDTO>>(servico.ListaMetasDeProducao(f.Sessao)).Single(m => m.DataInicial == new DateTime(2027, 1, 1));
            Assert.Equal(90000m, dados<MetaDeProducaoPackingDTO>(servico.ConsultaMetaDeProducao(f.Sessao, meta.Id.ToString())).ProducaoKg);
            // Asking to delete a real id together with an unknown one fails as a whole, so the
            // target is still found by the next call.
            Assert.Equal("Metas de produção não encontradas!", erro(servico.ExcluiMetasDeProducao(f.Sessao, corpo(new[] { meta.Id, 9999 }))));
            Assert.True(servico.ExcluiMetasDeProducao(f.Sessao, corpo(new[] { meta.Id })).IsSucesso);
            Assert.DoesNotContain(dados<List<MetaDeProducaoPackingDTO>>(servico.ListaMetasDeProducao(f.Sessao)), m => m.Id == meta.Id);
        }

        [Fact]
        public void MetasDeEmbaladeirasLancadasListadasPeloPeriodoEExcluidas()
        {
            // A two-day range for a single packer at 400 kg.
            Assert.True(servico.LancaMetasDeEmbaladeiras(f.Sessao, corpo(new LancamentoDeMetasDeEmbaladeirasDTO { DataInicial = new DateTime(2027, 5, 1), DataFinal = new DateTime(2027, 5, 2), IdsEmbaladeiras = new List<int> { f.Maria }, ProducaoKg = 400m })).IsSucesso);
            // Listing from the second day to month end returns exactly one target, which the next
            // line takes.
            var metas = dados<List<MetaDeEmbaladeiraDTO>>(servico.ListaMetasDeEmbaladeiras(f.Sessao, corpo(new BasicPeriodoDTO { DataInicial = new DateTime(2027, 5, 2), DataFinal = new DateTime(2027, 5, 31) })));
            var meta = Assert.Single(metas);
            Assert.Equal("MARIA", dados<MetaDeEmbaladeiraDTO>(servico.ConsultaMetaDeEmbaladeira(f.Sessao, meta.Id.ToString())).NomeDaEmbaladeira);
            Assert.True(servico.ExcluiMetasDeEmbaladeiras(f.Sessao, corpo(new[] { meta.Id })).IsSucesso);
            // After deleting that target, the same period lists nothing.
            Assert.Empty(dados<List<MetaDeEmbaladeiraDTO>>(servico.ListaMetasDeEmbaladeiras(f.Sessao, corpo(new BasicPeriodoDTO { DataInicial = new DateTime(2027, 5, 2), DataFinal = new DateTime(2027, 5, 31) }))));
        }

        [Fact]
        public void OrdemSalvaNaArvoreListadaConsultadaEExcluidaSoSemPallets()
        {
            // Uses March 2028, a month no other test touches, so the tree's count for it is
            // exactly this order.
            int ordem = novaOrdem(new DateTime(2028, 3, 10));
            // The tree groups orders by packing house, then by year and by month, with a count per
            // month.
            var arvore = dados<List<ArvoreDeOrdensDeProducaoPackingDTO>>(servico.ListaArvoreDeOrdensDeProducaoPacking(f.Sessao)).Single(a => a.IdPackingHouse == f.Packing);
            Assert.Equal(1, arvore.Anos.Single(a => a.Ano == 2028).Meses.Single(m => m.Mes == 3).NumeroDeOrdens);
            // Year and month are passed as text, as URL segments.
            Assert.Equal(new[] { ordem }, dados<List<OrdemDeProducaoPackingDTO>>(servico.ListaOrdensDeProducaoMes(f.Sessao, f.Packing.ToString(), "2028", "3")).Select(o => o.Id));
            Assert.Contains(dados<List<OrdemDeProducaoPackingDTO>>(servico.ListaOrdensDeProducaoAno(f.Sessao, f.Packing.ToString(), "2028")), o => o.Id == ordem);
            Assert.Contains(dados<List<OrdemDeProducaoPackingDTO>>(servico.ListaOrdensDeProducaoPacking(f.Sessao, f.Packing.ToString())), o => o.Id == ordem);
            Assert.Equal(f.Ficha, dados<OrdemDeProducaoPackingDTO>(servico.ConsultaOrdemDeProducao(f.Sessao, ordem.ToString())).IdFichaTecnica1);
            // An unknown id on save is refused rather than inserted.
            Assert.Equal("Ordem não encontrada!", erro(servico.SalvaOrdemDeProducao(f.Sessao, corpo(new OrdemDeProducaoPackingDTO { Id = 9999 }))));
            Assert.True(servico.ExcluiOrdensDeProducao(f.Sessao, corpo(new[] { ordem })).IsSucesso);
            Assert.Null(dados<OrdemDeProducaoPackingDTO>(servico.ConsultaOrdemDeProducao(f.Sessao, ordem.ToString())));

            // Created after the tree check so it does not change the March 2028 count asserted
            // above.
            int comPallet = ordemComPallet(new DateTime(2028, 3, 11), f.Maria).ordem;
            // An order with a scanned pallet cannot be deleted.
            Assert.Equal("Não é possível excluir ordens de produção que já possuem pallets produzidos!", erro(servico.ExcluiOrdensDeProducao(f.Sessao, corpo(new[] { comPallet }))));
        }

        [Fact]
        public void EntradaDeMateriaPrimaEntraNoEstoqueEContabilizaEAExclusaoEstorna()
        {
            int ordem = novaOrdem(new DateTime(2026, 2, 1));
            // No net weight is given, so the service takes 30 containers × 20 kg = 600 kg.
            Assert.True(servico.SalvaEntrada(f.Sessao, corpo(new EntradaDeMateriaPrimaPackingDTO { IdOrdemDeProducao = ordem, IdLavoura = f.Lavoura, DataDaEntrada = new DateTime(2026, 2, 1), NumeroDeContentores = 30, PesoMedioPorContentor = 20m })).IsSucesso);
            int id = le(db => db.GetTable<EntradaDeMateriaPrimaPackingEntity>().Where(e => e.IdOrdemDeProducao == ordem).Select(e => e.Id).Single());
            // The entry produces exactly one stock movement, found by its origin text and the
            // entry's id.
            var movimento = le(db => db.GetTable<MovimentoDeEstoque>().Single(m => m.Origem == "Matéria prima packing" && m.IdOrigem == id));
            // The grape enters the packing house's location: 600 kg valued at 600 × 2 = 1,200, the
            // estimated cost per kg set in the fixture.
            Assert.Equal(new object[] { f.Uva, f.LocalPacking, "ENTRADA", 600m, 1200m }, new object[] { movimento.IdItem, movimento.IdLocal, movimento.Natureza, movimento.Quantidade, movimento.Valor });
            int lancamento = le(db => db.GetTable<LancamentoContabilEntity>().Where(l => l.Origem == "Entrada de matéria prima packing" && l.IdOrigem == id).Select(l => l.Id).Single());
            // Debits and credits are added together, so a balanced entry of 1,200 sums to 2,400.
            Assert.Equal(2400m, le(db => db.GetTable<PartidaContabil>().Where(p => p.IdLancamento == lancamento).ToList().Sum(p => (p.ValorDebito ?? 0) + (p.ValorCredito ?? 0))));

            // A field that is not among the order's origins is refused.
            Assert.Equal("Lavoura não é origem da ordem de produção!", erro(servico.SalvaEntrada(f.Sessao, corpo(new EntradaDeMateriaPrimaPackingDTO { IdOrdemDeProducao = ordem, IdLavoura = 9999, DataDaEntrada = DateTime.Today, PesoLiquido = 5 }))));
            Assert.Equal("Entrada de matéria prima não encontrada!", erro(servico.ExcluiEntrada(f.Sessao, corpo(9999))));
            // Deleting the entry must also remove its stock movement and its accounting entry, as
            // the next three lines check.
            Assert.True(servico.ExcluiEntrada(f.Sessao, corpo(id)).IsSucesso);
            Assert.False(le(db => db.GetTable<MovimentoDeEstoque>().Any(m => m.Origem == "Matéria prima packing" && m.IdOrigem == id)));
            Assert.False(le(db => db.GetTable<LancamentoContabilEntity>().Any(l => l.Id == lancamento)));
            Assert.False(le(db => db.GetTable<EntradaDeMateriaPrimaPackingEntity>().Any(e => e.Id == id)));
        }

        [Fact]
        public void FichaTecnicaSalvaListadaEExcluidaSoForaDeOrdens()
        {
            // A second sheet, 5 kg with one box per unit, kept out of every order so that it can
            // be deleted.
            var nova = dados<IdentificadorDTO>(servico.SalvaFichaTecnica(f.Sessao, corpo(new FichaTecnicaPackingDTO
            {
                Descricao = "THOMPSON 5 KG", IdProduto = f.UvaEmbalada, PesoLiquido = 5m,
                Itens = new List<FichaTecnicaPackingDTO.ItemDTO> { new FichaTecnicaPackingDTO.ItemDTO { IdItemDeEstoque = f.Caixa, Quantidade = 1m } }
            })));
            Assert.Contains(dados<List<FichaTecnicaPackingDTO>>(servico.ListaFichasTecnicasPeloProduto(f.Sessao, f.UvaEmbalada.ToString())), x => x.Id == nova.Id);
            Assert.Contains(dados<List<FichaTecnicaPackingDTO>>(servico.ListaFichasTecnicas(f.Sessao)), x => x.Id == nova.Id);
            Assert.Equal(nova.Id, dados<FichaTecnicaPackingDTO>(servico.ConsultaFichaTecnicaPelaDescricao(f.Sessao, "THOMPSON 5 KG")).Id);
            Assert.Single(dados<FichaTecnicaPackingDTO>(servico.ConsultaFichaTecnica(f.Sessao, nova.Id.ToString())).Itens);

            int ordem = novaOrdem(new DateTime(2026, 2, 3));
            // The order created by novaOrdem names only the seeded sheet, so that is the only
            // sheet listed for it.
            Assert.Equal(new[] { f.Ficha }, dados<List<FichaTecnicaPackingDTO>>(servico.ListaFichasTecnicasDaOrdem(f.Sessao, ordem.ToString())).Select(x => x.Id));
            // The seeded sheet is used by orders and cannot be deleted; the new one can.
            Assert.Equal("Não é possível excluir fichas técnicas já utilizadas em ordens de produção!", erro(servico.ExcluiFichasTecnicas(f.Sessao, corpo(new[] { f.Ficha }))));
            Assert.True(servico.ExcluiFichasTecnicas(f.Sessao, corpo(new[] { nova.Id })).IsSucesso);
        }

        [Fact]
        public void PalletComCaixasBaixaUvaECaixasEntraOProdutoContabilizaEPodeSerReprocessadoEsvaziadoEExcluido()
        {
            // Maria scans two boxes and Ana one, giving three boxes on one pallet.
            var (ordem, pallet) = ordemComPallet(new DateTime(2026, 2, 10), f.Maria, f.Maria, f.Ana);
            var lido = dados<PalletDaProducaoPackingDTO>(servico.ConsultaPalletDaProducao(f.Sessao, pallet.ToString()));
            // Three boxes × 10 kg = 30 kg of volume.
            Assert.Equal(new object[] { 3, 30m, 3 }, new object[] { lido.Caixas, lido.Volume, lido.CaixasDetalhadas.Count });
            // The pallet's stock movements, found by origin text and pallet id.
            var movimentos = le(db => db.GetTable<MovimentoDeEstoque>().Where(m => m.Origem == "Pallet de produção packing" && m.IdOrigem == pallet).ToList());
            // Packing 30 kg draws 30 kg of grape at 2 (60.00) and 3 boxes at 1.50 (4.50), and puts
            // 30 kg of packed grape in at their sum, 64.50. Both sides are sorted ordinally, so
            // the comparison does not depend on the order in which rows come back.
            Assert.Equal(new[] { "ENTRADA:" + f.UvaEmbalada + ":30:64.50", "SAIDA:" + f.Caixa + ":3:4.50", "SAIDA:" + f.Uva + ":30:60.00" }.OrderBy(s => s, StringComparer.Ordinal),
                movimentos.Select(m => FormattableString.Invariant($"{m.Natureza}:{m.IdItem}:{m.Quantidade:0}:{m.Valor:0.00}")).OrderBy(s => s, StringComparer.Ordinal));
            // The pallet produces two accounting entries.
            Assert.Equal(2, le(db => db.GetTable<LancamentoContabilEntity>().Count(l => l.Origem == "Pallet de produção packing" && l.IdOrigem == pallet)));
            // Reserved ids are not handed out again, though no box was saved with them.
            var reservados = dados<List<int>>(servico.GeraIdsDeNovasCaixas(f.Sessao, "2"));
            // The single id reserved next is one past the largest of the previous two.
            Assert.Equal(reservados.Max() + 1, dados<List<int>>(servico.GeraIdsDeNovasCaixas(f.Sessao, "1")).Single());

            // A box already on another pallet is answered, not saved.
            var outro = new PalletDaProducaoPackingDTO { IdOrdemDeProducao = ordem, IdFichaTecnica = f.Ficha, PesoDaFichaTecnica = 10m, CaixasDetalhadas = lido.CaixasDetalhadas.Take(1).ToList() };
            // The service reports the clashing box's id in Dados instead of refusing the call.
            Assert.Equal(lido.CaixasDetalhadas[0].Id.ToString(), dados<IdentificadorDTO>(servico.SalvaPalletDaProducao(f.Sessao, corpo(outro))).Dados);
            // Reprocessing the order's pallets returns 1, and the pallet keeps its three movements
            // instead of gaining duplicates.
            Assert.Equal(1, dados<int>(servico.ReprocessaPalletsDaOrdem(f.Sessao, corpo(ordem))));
            Assert.Equal(3, le(db => db.GetTable<MovimentoDeEstoque>().Count(m => m.Origem == "Pallet de produção packing" && m.IdOrigem == pallet)));

            // Two pallets are saved at once without boxes.
            var cabecalhos = dados<List<IdentificadorDTO>>(servico.SalvaPalletsDaProducao(f.Sessao, corpo(new[] {
                new PalletDaProducaoPackingDTO { IdPackingHouse = f.Packing, IdOrdemDeProducao = ordem, IdFichaTecnica = f.Ficha },
                new PalletDaProducaoPackingDTO { IdPackingHouse = f.Packing, IdOrdemDeProducao = ordem, IdFichaTecnica = f.Ficha } })));
            // Each reply holds the pallet's number in Dados, and the two numbers are consecutive.
            Assert.Equal(int.Parse(cabecalhos[0].Dados) + 1, int.Parse(cabecalhos[1].Dados));
            // The order now has its first pallet plus the two empty ones.
            Assert.Equal(3, dados<List<PalletDaProducaoPackingDTO>>(servico.ListaPalletsDaProducao(f.Sessao, ordem.ToString())).Count);
            // A sheet that does not belong to the order fails the whole batch.
            Assert.Contains("não pertence à ordem", erro(servico.SalvaPalletsDaProducao(f.Sessao, corpo(new[] { new PalletDaProducaoPackingDTO { IdPackingHouse = f.Packing, IdOrdemDeProducao = ordem, IdFichaTecnica = 9999 } }))));

            // Emptying the pallet leaves it in place with zero boxes and removes all of its stock
            // movements.
            Assert.True(servico.RemoveCaixasDosPallets(f.Sessao, corpo(new[] { pallet })).IsSucesso);
            Assert.Equal(0, dados<PalletDaProducaoPackingDTO>(servico.ConsultaPalletDaProducao(f.Sessao, pallet.ToString())).Caixas);
            Assert.False(le(db => db.GetTable<MovimentoDeEstoque>().Any(m => m.Origem == "Pallet de produção packing" && m.IdOrigem == pallet)));
            // An unknown pallet id is refused.
            Assert.Equal("Um ou mais pallets não foram encontrados!", erro(servico.RemoveCaixasDosPallets(f.Sessao, corpo(new[] { 9999 }))));
            // Only the pallet's id is needed to delete it; afterwards the lookup returns no
            // pallet.
            Assert.True(servico.DeletaPalletsDaProducao(f.Sessao, corpo(new[] { new PalletDaProducaoPackingDTO { Id = pallet } })).IsSucesso);
            Assert.Null(dados<PalletDaProducaoPackingDTO>(servico.ConsultaPalletDaProducao(f.Sessao, pallet.ToString())));
        }

        [Fact]
        public void PalletSemEstoqueDeEmbalagensRecusadoSemNadaGravar()
        {
            // No raw material is entered for this order.
            int ordem = novaOrdem(new DateTime(2026, 2, 11));
            var ids = dados<List<int>>(servico.GeraIdsDeNovasCaixas(f.Sessao, "1"));
            // A single box declared at 10,000 kg.
            var pallet = new PalletDaProducaoPackingDTO { IdOrdemDeProducao = ordem, IdFichaTecnica = f.Ficha, PesoDaFichaTecnica = 10000m, CaixasDetalhadas = { new PalletDaProducaoPackingDTO.CaixaDTO { Id = ids[0], IdEmbaladeira = f.Maria, DataEHoraDaBipagem = new DateTime(2026, 2, 11) } } };
            // The service refuses the pallet with an insufficient-balance message.
            Assert.Contains("Saldo insuficiente", erro(servico.SalvaPalletDaProducao(f.Sessao, corpo(pallet))));
            // A refused pallet leaves nothing recorded for the order.
            Assert.Empty(dados<List<PalletDaProducaoPackingDTO>>(servico.ListaPalletsDaProducao(f.Sessao, ordem.ToString())));
        }

        [Fact]
        public void ExpedicaoComPalletsDaOrdemENotaDeRemessaComTotais()
        {
            var (ordem, pallet) = ordemComPallet(new DateTime(2026, 2, 12), f.Maria, f.Ana);
            // The shipment lists the pallet belonging to its own order.
            var expedicao = dados<IdentificadorDTO>(servico.SalvaExpedicao(f.Sessao, corpo(new ExpedicaoPackingDTO { IdOrdemDeProducao = ordem, DataDaExpedicao = new DateTime(2026, 2, 13), IdsPallets = { pallet } })));
            Assert.Equal(new[] { pallet }, dados<ExpedicaoPackingDTO>(servico.ConsultaExpedicao(f.Sessao, expedicao.Id.ToString())).IdsPallets);
            var nota = dados<NotaDeRemessaDeUvaDTO>(servico.ConsultaNotaDeRemessaDeUva(f.Sessao, expedicao.Id.ToString()));
            // The shipping note reads the packing house and product names and totals 2 boxes × 10
            // kg = 20 kg.
            Assert.Equal(new object[] { "PACKING NORTE", "UVA THOMPSON EMBALADA", 2, 20m }, new object[] { nota.NomeDaPackingHouse, nota.Itens.Single().NomeDoProduto, nota.Sumario.NumeroDeCaixas, nota.Sumario.Volume });
            // The same pallet cannot be shipped under a different order.
            Assert.Equal("Pallet não pertence à ordem de produção da expedição!", erro(servico.SalvaExpedicao(f.Sessao, corpo(new ExpedicaoPackingDTO { IdOrdemDeProducao = novaOrdem(new DateTime(2026, 2, 12)), DataDaExpedicao = DateTime.Today, IdsPallets = { pallet } }))));
            // A note for an unknown shipment comes back empty, not as an error.
            Assert.Null(dados<NotaDeRemessaDeUvaDTO>(servico.ConsultaNotaDeRemessaDeUva(f.Sessao, "9999")));
            // A shipped pallet cannot be deleted, and its two boxes remain.
            Assert.Equal("Não é possível excluir pallets já expedidos!", erro(servico.DeletaPalletsDaProducao(f.Sessao, corpo(new[] { new PalletDaProducaoPackingDTO { Id = pallet } }))));
            Assert.Equal(2, dados<PalletDaProducaoPackingDTO>(servico.ConsultaPalletDaProducao(f.Sessao, pallet.ToString())).CaixasDetalhadas.Count);
        }

        [Fact]
        public void ConfirmacoesDeEntregaMarcamOsPalletsEListadasPelaOrdem()
        {
            var (ordem, pallet) = ordemComPallet(new DateTime(2026, 2, 14), f.Ana);
            var quando = new DateTime(2026, 2, 15, 9, 30, 0);
            // Confirmations are sent as a list, each naming the order, the pallet, the moment and
            // the receiver.
            Assert.True(servico.SalvaConfirmacoesDeEntrega(f.Sessao, corpo(new[] { new ConfirmacaoDeEntregaPackingDTO { IdOrdemDeProducao = ordem, IdPalletDaProducao = pallet, DataEHora = quando, NomeDoRecebedor = "JOÃO" } })).IsSucesso);
            Assert.Equal("JOÃO", dados<List<ConfirmacaoDeEntregaPackingDTO>>(servico.ListaConfirmacoesDeEntrega(f.Sessao, ordem.ToString())).Single().NomeDoRecebedor);
            // The confirmation's date and time are also stored on the pallet.
            Assert.Equal(quando, dados<PalletDaProducaoPackingDTO>(servico.ConsultaPalletDaProducao(f.Sessao, pallet.ToString())).DataDaConfirmacao);
        }

        [Fact]
        public void DescartesSalvosEConsultadosPelaOrdem()
        {
            int ordem = novaOrdem(new DateTime(2026, 2, 16));
            // The harvest discard is saved per order and read back by the order's id.
            Assert.True(servico.SalvaDescartes(f.Sessao, corpo(new DescarteDeMateriaPrimaPackingDTO { IdOrdemDeProducao = ordem, DescarteDeColheita = 12.5m })).IsSucesso);
            Assert.Equal(12.5m, dados<DescarteDeMateriaPrimaPackingDTO>(servico.ConsultaDescartes(f.Sessao, ordem.ToString())).DescarteDeColheita);
            // An unknown id on save is refused rather than inserted.
            Assert.Equal("Descarte não encontrado!", erro(servico.SalvaDescartes(f.Sessao, corpo(new DescarteDeMateriaPrimaPackingDTO { Id = 9999, IdOrdemDeProducao = ordem }))));
        }

        [Fact]
        public void NotaRelacionadaAOrdemEAosPalletsConfirmados()
        {
            var (ordem, pallet) = ordemComPallet(new DateTime(2026, 2, 17), f.Maria);
            // Starts from the order as the service returns it, adds an invoice, and links the
            // pallet to the same invoice as its dispatch note.
            var dto = dados<OrdemDeProducaoPackingDTO>(servico.ConsultaOrdemDeProducao(f.Sessao, ordem.ToString()));
            dto.NotasFiscaisDeSaida.Add(new OrdemDeProducaoPackingDTO.NotaFiscalDeSaidaDTO { IdNotaFiscalDeSaida = 77 });
            dto.PalletsConfirmados.Add(new PalletDaProducaoPackingDTO { Id = pallet, NotaFiscalDeRemessa = new PalletDaProducaoPackingDTO.NotaFiscalDeRemessaDTO { Id = 77 } });
            Assert.True(servico.SalvaNota(f.Sessao, corpo(dto)).IsSucesso);
            // After saving, the order lists the invoice and the pallet shows it as its dispatch
            // note.
            Assert.Equal(new[] { 77 }, dados<OrdemDeProducaoPackingDTO>(servico.ConsultaOrdemDeProducao(f.Sessao, ordem.ToString())).NotasFiscaisDeSaida.Select(n => n.IdNotaFiscalDeSaida));
            Assert.Equal(77, dados<PalletDaProducaoPackingDTO>(servico.ConsultaPalletDaProducao(f.Sessao, pallet.ToString())).NotaFiscalDeRemessa.Id);
            // The same body with an unknown pallet id fails.
            dto.PalletsConfirmados[0].Id = 9999;
            Assert.Equal("Pallet da produção não encontrado!", erro(servico.SalvaNota(f.Sessao, corpo(dto))));
        }

        [Fact]
        public void ProducaoEPremioPorTamanhoDeCaixaPorParcelaERankingDasEmbaladeiras()
        {
            var dia = new DateTime(2026, 3, 20);
            // Maria scans two boxes (20 kg) and Ana one (10 kg), all on one day.
            var (_, pallet) = ordemComPallet(dia, f.Maria, f.Maria, f.Ana);
            // Only Maria gets a target, 15 kg for that day.
            Assert.True(servico.LancaMetasDeEmbaladeiras(f.Sessao, corpo(new LancamentoDeMetasDeEmbaladeirasDTO { DataInicial = dia, DataFinal = dia, IdsEmbaladeiras = new List<int> { f.Maria }, ProducaoKg = 15m })).IsSucesso);
            // Writes straight to the database an award policy for March 2026 with one band, 0 to
            // 1,000 kg, paying 0.5 per kg.
            le(db =>
            {
                var politica = new PoliticaDePremiacaoEmbaladeirasEntity { DataInicial = new DateTime(2026, 3, 1), DataFinal = new DateTime(2026, 3, 31) };
                db.GetTable<PoliticaDePremiacaoEmbaladeirasEntity>().InsertOnSubmit(politica);
                db.SubmitChanges();
                db.GetTable<FaixaDePremiacaoEmbaladeirasEntity>().InsertOnSubmit(new FaixaDePremiacaoEmbaladeirasEntity { IdPolitica = politica.Id, ProducaoInicialKg = 0m, ProducaoFinalKg = 1000m, ValorPremioPorKg = 0.5m });
                db.SubmitChanges();
                return 0;
            });
            // The filter is an anonymous object; only the JSON field names reach the service.
            var filtro = new { DataInicial = dia, DataFinal = dia, IdPackingHouse = f.Packing };
            var premio = dados<ProducaoEPremioDasEmbaladeirasDTO>(servico.ListaProducaoEPremioDasEmbaladeiras(f.Sessao, corpo(filtro)));
            // Within the band every kilo earns 0.5: Ana 10 kg gives 5.00 and Maria 20 kg gives
            // 10.00. Ana has no target, so hers reads 0.
            Assert.Equal(new[] { "ANA:1:10:0:5.00", "MARIA:2:20:15:10.00" }, premio.Itens.Select(i => FormattableString.Invariant($"{i.NomeDaEmbaladeira}:{i.ProducaoCaixas}:{i.ProducaoKg:0}:{i.MetaKg:0}:{i.Premio:0.00}")));
            var porTamanho = dados<ProducaoDasEmbaladeirasPorTamanhoDeCaixaDTO>(servico.ListaProducaoDasEmbaladeirasPorTamanhoDeCaixa(f.Sessao, corpo(filtro)));
            // All boxes are 10 kg, so there is one size column and Maria's count holds a single 2.
            Assert.Equal(10m, porTamanho.TamanhosDeCaixas.Single().PesoLiquido);
            Assert.Equal(new[] { 2 }, porTamanho.Itens.Single(i => i.NomeDaEmbaladeira == "MARIA").ProducaoCaixas);
            var porParcela = dados<ProducaoPorParcelaDTO>(servico.ListaProducaoPorParcela(f.Sessao, corpo(filtro)));
            // The pallet's row shows plot P07 from the origin field, the PREMIUM category set for
            // the packed grape and variety, and 3 boxes × 10 kg = 30 kg.
            Assert.Equal("P07:PREMIUM:3:30", porParcela.Itens.Where(i => i.IdPallet == pallet).Select(i => $"{i.CodigoDoTalhao}:{i.Categoria}:{i.Caixas:0}:{i.Kg:0}").Single());
            // The ranking takes the date as text; Maria, with more production, comes before Ana.
            var ranking = dados<RankingDasEmbaladeirasDTO>(servico.GeraRankingDasEmbaladeiras(f.Sessao, "2026-03-20", f.Packing.ToString()));
            Assert.Equal(new[] { "MARIA", "ANA" }, ranking.Embaladeiras.Select(e => e.Nome));
            // Text that is not a date makes the call fail.
            Assert.False(servico.GeraRankingDasEmbaladeiras(f.Sessao, "não é data", f.Packing.ToString()).IsSucesso);
        }

        [Fact]
        public void ProducaoPorLavouraRateiaDescartesEEmbaladoPelaMateriaPrimaDeCadaLavouraEOsPalletsVaoParaOBI()
        {
            // Adds a second field on plot P08 (4 ha) in the same year, farm, cost centre and crop
            // as the first, and returns its id.
            int segunda = le(db =>
            {
                var primeira = db.GetTable<Lavoura>().Cast<Lavoura>().Where(l => l.Id == f.Lavoura).Single();
                var talhao = new Talhao { IdAnoAgricola = primeira.IdAnoAgricola, IdFazenda = primeira.IdFazenda, Codigo = "P08", Nome = "Parreiral 8", AreaUtil = 4m };
                db.GetTable<Talhao>().InsertOnSubmit(talhao);
                db.SubmitChanges();
                var lavoura = new Lavoura { IdAnoAgricola = primeira.IdAnoAgricola, Safra = "2026", IdFazenda = primeira.IdFazenda, IdTalhao = talhao.Id, IdCentroDeCusto = primeira.IdCentroDeCusto, Area = 4m, IdCultura = primeira.IdCultura, IdVariedade = f.Variedade, IdEmpresa = 1, Situacao = true };
                db.GetTable<Lavoura>().InsertOnSubmit(lavoura);
                db.SubmitChanges();
                return lavoura.Id;
            });
            // An order with both fields as origins.
            int ordem = dados<IdentificadorDTO>(servico.SalvaOrdemDeProducao(f.Sessao, corpo(new OrdemDeProducaoPackingDTO
            {
                IdPackingHouse = f.Packing, IdLavouraDeOrigem1 = f.Lavoura, IdLavouraDeOrigem2 = segunda, IdProduto = f.Uva, IdFichaTecnica1 = f.Ficha,
                IdLocalDeArmazenagemEmbalagens = f.LocalEmbalagens, DataDeLancamento = new DateTime(2026, 2, 25)
            }))).Id;
            // 300 kg come from the first field and 100 kg from the second, 400 kg in all.
            entrada(ordem, 300);
            Assert.True(servico.SalvaEntrada(f.Sessao, corpo(new EntradaDeMateriaPrimaPackingDTO { IdOrdemDeProducao = ordem, IdLavoura = segunda, DataDaEntrada = new DateTime(2026, 2, 24), PesoLiquido = 100 })).IsSucesso);
            var ids = dados<List<int>>(servico.GeraIdsDeNovasCaixas(f.Sessao, "2"));
            // Ana packs two boxes, 2 × 10 = 20 kg, on 2026-02-25.
            Assert.True(servico.SalvaPalletDaProducao(f.Sessao, corpo(new PalletDaProducaoPackingDTO { IdOrdemDeProducao = ordem, IdFichaTecnica = f.Ficha, PesoDaFichaTecnica = 10m,
                CaixasDetalhadas = ids.Select(id => new PalletDaProducaoPackingDTO.CaixaDTO { Id = id, IdEmbaladeira = f.Ana, DataEHoraDaBipagem = new DateTime(2026, 2, 25) }).ToList() })).IsSucesso);
            // 8 kg of harvest discard for the whole order.
            Assert.True(servico.SalvaDescartes(f.Sessao, corpo(new DescarteDeMateriaPrimaPackingDTO { IdOrdemDeProducao = ordem, DescarteDeColheita = 8m })).IsSucesso);

            // The readers run inside le's unit of work; the row for P08 is picked by plot code.
            var producao = le(db => new DataAccess.Reader.ProducaoPackingReader().ListaProducaoPacking()).Single(p => p.CodigoDoTalhao == "P08");
            // P08 supplied 100 of the 400 kg, a quarter, so it carries 8 × 0.25 = 2 kg of discard
            // and 20 × 0.25 = 5 kg of packed PREMIUM; no other category is packed, so Cat1 stays
            // null.
            Assert.Equal(new object[] { "2025/2026", 100, 2m, 5m, null }, new object[] { producao.Ano, producao.MateriaPrima, decimal.Round(producao.DescarteDeColheita.Value, 2), decimal.Round(producao.EmbaladoPremium.Value, 2), producao.EmbaladoCat1 });
            // The earliest harvest date for P08 is its own entry's date.
            Assert.Equal(new DateTime(2026, 2, 24), producao.MenorDataDeColheita);
            // The BI read over 2026-02-25 holds the order's pallet as one row with the packing
            // house's short name, variety, category, box type, 2 boxes and 20 kg.
            var fato = le(db => new DataAccess.Reader.BIProducaoPackingReader().ListaProducao(new DateTime(2026, 2, 25), new DateTime(2026, 2, 25))).Single(p => p.IdOrdemDeProducao == ordem);
            Assert.Equal(new object[] { "PN", "THOMPSON", "PREMIUM", "SIMPLES", 2, 20m }, new object[] { fato.SiglaDaPackingHouse, fato.Variedade, fato.Categoria, fato.TipoDeCaixa, fato.NumeroDeCaixas, fato.PesoLiquidoTotal });
        }

        [Fact]
        public void SessaoDesconhecidaRecusadaAntesDoTrabalho()
        {
            // A session id that was never created makes the call throw instead of returning a
            // failure reply.
            Assert.ThrowsAny<Exception>(() => servico.ListaPackingHouses("sessao-que-nao-existe"));
        }
    }
}
