/*
 * Tests the fixed-asset service against a real database. The class fixture deletes old database
 * files, rebuilds the schema and seeds a company, business unit, cost centre, agricultural year,
 * two accounts and a supplier. It then logs in to get a session id. Tests call the service with
 * that session and check results through the service or by reading tables through NoBanco and
 * Linhas. xUnit shares one fixture instance across the class, so every test adds its own rows and
 * filters by the ids it created. One test serves the contract over SOAP on a loopback port instead
 * of calling it directly.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.ServiceModel;
using DataAccess.Context;
using DataAccess.Entity;
using DataTransfer.DTO;
using Domain.entity;
using VeldeVik.services;
using Xunit;

namespace Tests.Imobilizado
{
    /// <summary>
    /// A fresh TESTE_IMOBILIZADO database with a company, a business unit and its cost centre, an
    /// agricultural year, the depreciation accounts and a supplier, and a session from the
    /// administrator's login.
    /// </summary>
    public class BancoDeImobilizadoFixture
    {
        /// <summary>
        /// Used both as the login database name and as the file-name prefix of the files deleted at
        /// startup.
        /// </summary>
        public const string Banco = "TESTE_IMOBILIZADO";
        public readonly string Sessao;
        /// <summary>
        /// Each id is read only after its row is submitted, so it holds the key written back on
        /// insert.
        /// </summary>
        public readonly int Empresa, Unidade, CentroDeCusto, Ano, ContaDespesa, ContaDepreciacao, Fornecedor;

        public BancoDeImobilizadoFixture()
        {
            // Makes relative paths resolve against the test output folder rather than wherever the
            // runner started.
            Environment.CurrentDirectory = AppDomain.CurrentDomain.BaseDirectory;
            string pasta = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "BancosDeTeste");
            // Removing every file that starts with the database name makes each run begin with no
            // database. A missing folder simply means there is nothing to delete.
            if (Directory.Exists(pasta))
                foreach (string arquivo in Directory.GetFiles(pasta, Banco + "*"))
                    File.Delete(arquivo);
            // Runs after the deletion, so the schema check starts from no database files.
            AppDataContext.CheckSchemas();
            var empresa = new EmpresaEntity { Nome = "FAZENDAS REUNIDAS", Ativa = true };
            var unidade = new UnidadeDeNegocioEntity { Nome = "GRÃOS", Ativa = true };
            var ano = new AnoAgricolaEntity { AnoFormatado = "2024/2025", DataInicial = new DateTime(2024, 7, 1), DataFinal = new DateTime(2025, 6, 30) };
            var despesa = new ContaContabilEntity { Nome = "DESPESAS DE DEPRECIAÇÃO", CodigoReduzido = 4201, Grau = 5 };
            var depreciacao = new ContaContabilEntity { Nome = "DEPRECIAÇÃO ACUMULADA", CodigoReduzido = 1301, Grau = 5 };
            var fornecedor = new ClienteFornecedorEntity { Nome = "OFICINA DIESEL", Cnpj = "11222333000144", IsFornecedor = true, Ativo = true };
            // These six rows share one submit. The cost centre needs a second call because it
            // refers to unidade.Id, which is known only once the unit is stored.
            Grava(empresa, unidade, ano, despesa, depreciacao, fornecedor);
            var centro = new CentroDeCustoEntity { Nome = "MÁQUINAS", Ativo = true, IdUnidade = unidade.Id };
            Grava(centro);
            Empresa = empresa.Id; Unidade = unidade.Id; CentroDeCusto = centro.Id; Ano = ano.Id;
            ContaDespesa = despesa.Id; ContaDepreciacao = depreciacao.Id; Fornecedor = fornecedor.Id;
            // Only the SessionId is kept. Every service call in the tests passes it.
            Sessao = new AutenticacaoService().Autentica(new CredenciaisDeUsuario { NomeDoBancoDeDados = Banco, NomeDoUsuario = "ADMINISTRADOR",
                                                                                    SenhaDoUsuario = "ADMIN", NomeDoComputadorCliente = "TESTE" }, false).SessionId;
        }

        /// <summary>
        /// Runs one piece of work in its own working unit and returns its result. The finally block
        /// runs FinalizeWork even when the work or an assertion throws, so the next call never
        /// meets an open unit.
        /// </summary>
        public T NoBanco<T>(Func<AppDataContext, T> trabalho)
        {
            try
            {
                WorkingUnit.InitWithoutSession(Banco);
                return trabalho(WorkingUnit.GetDb());
            }
            finally
            {
                WorkingUnit.FinalizeWork();
            }
        }

        /// <summary>
        /// Rows written past the services, in order.
        /// </summary>
        public void Grava(params BasicEntity[] linhas)
        {
            // Each row goes to the table of its runtime type, so mixed entity types can share one
            // call and one SubmitChanges. The returned 0 only satisfies NoBanco's generic result.
            NoBanco(db =>
            {
                foreach (var linha in linhas)
                    db.GetTable(linha.GetType()).InsertOnSubmit(linha);
                db.SubmitChanges();
                return 0;
            });
        }

        /// <summary>
        /// ToList reads the whole table inside the unit, so the rows are loaded before FinalizeWork
        /// runs.
        /// </summary>
        public List<T> Linhas<T>() where T : class => NoBanco(db => db.GetTable<T>().ToList());
    }

    /// <summary>
    /// The jobs of ImobilizadoService, called as the SOAP host calls them.
    /// </summary>
    public class ImobilizadoServiceTests : IClassFixture<BancoDeImobilizadoFixture>
    {
        private readonly BancoDeImobilizadoFixture banco;
        /// <summary>
        /// xUnit builds a new test-class instance for each test, so each test gets its own service
        /// object.
        /// </summary>
        private readonly ImobilizadoService servico = new ImobilizadoService();

        public ImobilizadoServiceTests(BancoDeImobilizadoFixture banco)
        {
            this.banco = banco;
        }

        /// <summary>
        /// Assert.Throws demands exactly FaultException. Carriage returns are stripped so messages
        /// holding several errors can be split on '\n'.
        /// </summary>
        private static string falha(Action acao) => Assert.Throws<FaultException>(acao).Message.Replace("\r", "");

        /// <summary>
        /// Saves an active item in the seeded company and unit. The optional callback edits the DTO
        /// first, and the returned id is what later calls use.
        /// </summary>
        private int item(string descricao, Action<ItemDeImobilizadoDTO> ajusta = null)
        {
            var dto = new ItemDeImobilizadoDTO { Descricao = descricao, IdEmpresa = banco.Empresa, IdUnidadeDeNegocio = banco.Unidade, Ativo = true };
            ajusta?.Invoke(dto);
            return servico.SalvaItemDeImobilizado(banco.Sessao, dto).Id;
        }

        [Fact]
        public void categoria_salva_listada_consultada_e_excluida_mas_nao_em_uso()
        {
            var categoria = servico.SalvaCategoriaDeImobilizado(banco.Sessao, new CategoriaDeImobilizado { Nome = "IMPLEMENTOS" });
            Assert.True(categoria.Id > 0);
            // Saving the same object again with its id set updates the stored category instead of
            // adding one.
            categoria.ConsomeCombustivel = true;
            servico.SalvaCategoriaDeImobilizado(banco.Sessao, categoria);
            Assert.True(servico.ConsultaCategoriaDeImobilizado(banco.Sessao, categoria.Id).ConsomeCombustivel);
            Assert.Contains(servico.ListaCategoriasDeImobilizadoDTO(banco.Sessao), c => c.Id == categoria.Id && c.Nome == "IMPLEMENTOS" && c.ConsomeCombustivel);
            Assert.Contains(servico.ListaCategoriasDeImobilizado(banco.Sessao), c => c.Id == categoria.Id);
            // A category with no name is refused with a fault and is not stored.
            Assert.Equal("Informe o nome da categoria.", falha(() => servico.SalvaCategoriaDeImobilizado(banco.Sessao, new CategoriaDeImobilizado())));

            // Linking an item puts the category in use, so deleting it is refused, and the message
            // names the category.
            int usada = item("GRADE ARADORA", i => i.IdCategoria = categoria.Id);
            Assert.Equal("A categoria IMPLEMENTOS possui itens e não pode ser excluída.",
                         falha(() => servico.ExcluiCategoriaDeImobilizado(banco.Sessao, categoria)));
            // Re-saving the item without IdCategoria unlinks it, which frees the category for
            // deletion.
            servico.SalvaItemDeImobilizado(banco.Sessao, new ItemDeImobilizadoDTO { Id = usada, Descricao = "GRADE ARADORA", IdEmpresa = banco.Empresa });
            servico.ExcluiCategoriaDeImobilizado(banco.Sessao, categoria);
            // Consulting a deleted id returns null rather than raising a fault.
            Assert.Null(servico.ConsultaCategoriaDeImobilizado(banco.Sessao, categoria.Id));
            // The deletion is logged as a transaction row carrying the screen name and the action.
            Assert.Contains(banco.Linhas<TransacaoRealizadaEntity>(), t => t.Tela == "CATEGORIAS DE IMOBILIZADO" && t.Acao == "EXCLUSÃO");
        }

        [Fact]
        public void itens_salvos_listados_por_situacao_consumo_e_componentes()
        {
            var trator = new CategoriaDeImobilizado { Nome = "TRATORES", ConsomeCombustivel = true };
            // Written through the fixture rather than the service. The submit fills trator.Id,
            // which the item below uses.
            banco.Grava(trator);
            int pai = item("TRATOR JD 6110", i => { i.IdCategoria = trator.Id; i.CodigoDeFrota = "TR-01"; i.IdProprietario = banco.Fornecedor; });
            // IdItemPai makes the tyre a component of the tractor.
            int componente = item("PNEU DIANTEIRO", i => i.IdItemPai = pai);
            int inativo = item("CAMINHONETE VELHA", i => i.Ativo = false);

            var lido = servico.ConsultaItemDeImobilizado(banco.Sessao, pai);
            // Consulting also fills the names of the category, company, unit and owner, plus the
            // fuel flag taken from the category.
            Assert.Equal(("TR-01", "TRATORES", true, "FAZENDAS REUNIDAS", "GRÃOS", "OFICINA DIESEL"),
                         (lido.CodigoDeFrota, lido.NomeDaCategoria, lido.ConsomeCombustivel, lido.NomeDaEmpresa, lido.NomeDaUnidadeDeNegocio, lido.NomeDoProprietario));
            // With (true, false) the list holds active items, components included, and leaves out
            // the inactive one.
            var ativos = servico.ListaItensDeImobilizado(banco.Sessao, true, false).Select(i => i.Id).ToList();
            Assert.Contains(pai, ativos); Assert.Contains(componente, ativos); Assert.DoesNotContain(inativo, ativos);
            // Intersecting with this test's ids ignores items that other tests add to the shared
            // database. Under (false, true) only the inactive item is left.
            Assert.Equal(new[] { inativo }, servico.ListaItensDeImobilizado(banco.Sessao, false, true).Select(i => i.Id).Intersect(new[] { pai, componente, inativo }));
            // The tractor is listed because of its TRATORES category. The tyre, which has no
            // category, is not.
            Assert.Equal(new[] { pai }, servico.ListaItensQueConsomemCombustivel(banco.Sessao).Select(i => i.Id));
            var semComponentes = servico.ListaItensDeImobilizadoQueNaoPossuemComponentes(banco.Sessao, banco.Empresa).Select(i => i.Id).ToList();
            // The tyre has no components of its own, so it is listed. The tractor is left out
            // because it has the tyre, and the inactive item is left out as well.
            Assert.Contains(componente, semComponentes); Assert.DoesNotContain(pai, semComponentes); Assert.DoesNotContain(inativo, semComponentes);

            lido.Descricao = "TRATOR JOHN DEERE 6110";
            // Saving the consulted DTO keeps the same id and updates only what changed.
            Assert.Equal(pai, servico.SalvaItemDeImobilizado(banco.Sessao, lido).Id);
            Assert.Equal("TRATOR JOHN DEERE 6110", servico.ConsultaItemDeImobilizado(banco.Sessao, pai).Descricao);
            // An unknown id yields null, not a fault.
            Assert.Null(servico.ConsultaItemDeImobilizado(banco.Sessao, 9999));
        }

        [Fact]
        public void item_desconhecido_ou_invalido_e_recusado_sem_gravar()
        {
            // Counting before and after proves that the refused saves wrote no row.
            int antes = banco.Linhas<ItemDeImobilizadoEntity>().Count;
            // An id that matches no stored item is refused instead of being inserted as a new row.
            Assert.Equal("Item do imobilizado não encontrado!", falha(() => servico.SalvaItemDeImobilizado(banco.Sessao, new ItemDeImobilizadoDTO { Id = 9999, Descricao = "X", IdEmpresa = banco.Empresa })));
            // Every failed rule comes back in one fault, one message per line, in the order shown.
            // Here those are a missing description, company 999, a residual rate of 120 (outside
            // 0–100), a life of 0, SEMANAL, and parent 9999.
            Assert.Equal(new[] { "Descrição não informada!", "Empresa não informada!", "Taxa de valor residual deve estar entre 0 e 100!",
                                 "Vida útil deve ser maior que zero!", "Frequência de depreciação deve ser MENSAL ou ANUAL!", "Item principal inválido!" },
                         falha(() => servico.SalvaItemDeImobilizado(banco.Sessao, new ItemDeImobilizadoDTO { IdEmpresa = 999, TaxaDeValorResidual = 120, VidaUtil = 0,
                                                                                                              FrequenciaDeDepreciacao = "SEMANAL", IdItemPai = 9999 })).Split('\n'));
            Assert.Equal(antes, banco.Linhas<ItemDeImobilizadoEntity>().Count);
            // An unknown session makes the call fail, whatever the exception type.
            Assert.ThrowsAny<Exception>(() => servico.ListaItensDeImobilizado("sessao-desconhecida", true, true));
        }

        [Fact]
        public void zeramento_de_horimetro_registrado_para_o_item()
        {
            // A bare item is enough. Zeroing needs no depreciation data.
            int colheitadeira = item("COLHEITADEIRA S680");
            servico.ZeraHorimetroOdometro(banco.Sessao, colheitadeira, new DateTime(2025, 2, 1, 7, 0, 0));
            // The zeroing row keeps the exact date and time given, not just the day.
            Assert.Equal(new DateTime(2025, 2, 1, 7, 0, 0), banco.Linhas<ZeramentoDeHorimetroOdometroEntity>().Single(z => z.IdItemDeImobilizado == colheitadeira).DataDeReferencia);
            Assert.Equal("Item do imobilizado não encontrado!", falha(() => servico.ZeraHorimetroOdometro(banco.Sessao, 9999, DateTime.Today)));
        }

        /// <summary>
        /// Builds a corrective maintenance row of quantity 1 for the seeded year and supplier. The
        /// tests write these rows through the fixture.
        /// </summary>
        private ManutencaoDeAtivoFixoEntity manutencao(int idItem, DateTime data, decimal valor, decimal? leitura = null) =>
            new ManutencaoDeAtivoFixoEntity { IdItemDeImobilizado = idItem, Data = data, IdAnoAgricola = banco.Ano, TipoDeManutencao = "CORRETIVA",
                                              ValorLiquido = valor, Quantidade = 1, LeituraHorimetro = leitura, IdFornecedor = banco.Fornecedor };

        [Fact]
        public void sintese_das_manutencoes_por_item_no_periodo()
        {
            int plantadeira = item("PLANTADEIRA 12 LINHAS"), pulverizador = item("PULVERIZADOR 3000L");
            // The 17:00 row on 31 Jan counts even though DataFinal is midnight of that day, so the
            // final date covers the whole day. The 1 Feb row falls outside the period.
            banco.Grava(manutencao(plantadeira, new DateTime(2025, 1, 10), 300m), manutencao(plantadeira, new DateTime(2025, 1, 31, 17, 0, 0), 200m),
                        manutencao(pulverizador, new DateTime(2025, 1, 15), 1000m), manutencao(plantadeira, new DateTime(2025, 2, 1), 50m));
            var sintese = servico.ConsultaSinteseDasManutencoesDoAtivoFixo(banco.Sessao, new FiltroSinteseDasManutencoesDoAtivoFixoDTO
            {
                DataInicial = new DateTime(2025, 1, 1), DataFinal = new DateTime(2025, 1, 31), IdsItensDeImobilizado = new List<int> { plantadeira, pulverizador }
            });
            // The planter has 300 + 200 = 500 over 2 maintenances, and the sprayer has 1000 over
            // 1. Their total is 1500.
            Assert.Equal(new[] { ("PLANTADEIRA 12 LINHAS", 2, 500m), ("PULVERIZADOR 3000L", 1, 1000m) },
                         sintese.Itens.Select(i => (i.Descricao, i.NumeroDeManutencoes, i.ValorTotal)));
            Assert.Equal(1500m, sintese.ValorTotal);
        }

        [Fact]
        public void relatorio_por_unidade_de_negocio_com_depreciacao_acumulada()
        {
            // A separate company keeps items from other tests in the seeded company out of this
            // report.
            var outraEmpresa = new EmpresaEntity { Nome = "AGRO SUL", Ativa = true };
            banco.Grava(outraEmpresa);
            int silo = item("SILO METÁLICO", i => { i.ValorDeAquisicao = 50000m; i.IdEmpresa = outraEmpresa.Id; });
            // Clearing IdUnidadeDeNegocio leaves the scale with no business unit.
            int balanca = item("BALANÇA RODOVIÁRIA", i => { i.ValorDeAquisicao = 20000m; i.IdEmpresa = outraEmpresa.Id; i.IdUnidadeDeNegocio = null; });
            banco.Grava(new DepreciacaoDeItemDeImobilizadoEntity { IdItemDeImobilizado = silo, IdAnoAgricola = banco.Ano, DataDeReferencia = new DateTime(2025, 1, 31), Valor = 1000m });

            // The empty unit array applies no unit filter. The third call shows that a non-empty
            // array does narrow the result.
            var relatorio = servico.MontaRelatorioDoImobilizadoPorUnidadeDeNegocio(banco.Sessao, new[] { outraEmpresa.Id }, new int[0]);
            // Items with no unit form a group with a null name, listed before GRÃOS. Each group
            // sums acquisition values and recorded depreciation.
            Assert.Equal(new[] { ((string)null, 20000m, 0m), ("GRÃOS", 50000m, 1000m) },
                         relatorio.Unidades.Select(u => (u.NomeDaUnidadeDeNegocio, u.ValorDeAquisicao, u.DepreciacaoAcumulada)));
            // Acquisition is 50000 + 20000 = 70000, depreciation is 1000, and the book value is
            // 70000 − 1000 = 69000.
            Assert.Equal((70000m, 1000m, 69000m), (relatorio.ValorDeAquisicao, relatorio.DepreciacaoAcumulada, relatorio.ValorContabil));
            // Filtering on the seeded unit drops the scale, leaving only the silo.
            Assert.Equal(new[] { silo }, servico.MontaRelatorioDoImobilizadoPorUnidadeDeNegocio(banco.Sessao, new[] { outraEmpresa.Id }, new[] { banco.Unidade })
                                               .Unidades.SelectMany(u => u.Itens).Select(i => i.Id));
        }

        /// <summary>
        /// Builds an item that meets every depreciation requirement: acquired on 10 Aug 2024, 10%
        /// residual, debit and credit accounts and a cost centre. Value and life default to 12000
        /// and 5 years.
        /// </summary>
        private int depreciavel(string descricao, string frequencia, decimal valor = 12000m, int vidaUtil = 5) => item(descricao, i =>
        {
            i.DataDeAquisicao = new DateTime(2024, 8, 10); i.ValorDeAquisicao = valor; i.TaxaDeValorResidual = 10m; i.VidaUtil = vidaUtil;
            i.FrequenciaDeDepreciacao = frequencia; i.IdContaDebitoDepreciacao = banco.ContaDespesa; i.IdContaCreditoDepreciacao = banco.ContaDepreciacao;
            i.IdCentroDeCustoDepreciacao = banco.CentroDeCusto;
        });

        /// <summary>
        /// Reads all depreciation rows and filters them in memory by item.
        /// </summary>
        private List<DepreciacaoDeItemDeImobilizadoEntity> depreciacoes(int idItem) => banco.Linhas<DepreciacaoDeItemDeImobilizadoEntity>().Where(d => d.IdItemDeImobilizado == idItem).ToList();

        [Fact]
        public void depreciacao_contabilizada_uma_vez_por_periodo_e_excluida_com_o_lancamento()
        {
            int mensal = depreciavel("CAMINHÃO BASCULANTE", "MENSAL"), anual = depreciavel("GALPÃO DE MÁQUINAS", "ANUAL");
            var janeiro = new ContabilizacaoDeDepreciacoesDTO { DataDeReferencia = new DateTime(2025, 1, 31), IdsItensDeImobilizado = new List<int> { mensal, anual } };
            // 31 Jan 2025 falls inside the seeded 2024/2025 year, which becomes IdAnoAgricola.
            servico.ContabilizaDepreciacoes(banco.Sessao, janeiro);
            // (12000 - 10% residual) / 5 years = 2160 a year, 180 a month.
            var deMensal = depreciacoes(mensal).Single();
            Assert.Equal((180m, banco.Ano), (deMensal.Valor, deMensal.IdAnoAgricola));
            Assert.Equal(2160m, depreciacoes(anual).Single().Valor);
            // Each depreciation row gets its own accounting entry. The entry's Origem is
            // "Depreciacao" and its IdOrigem is the row's id.
            var lancamento = banco.Linhas<LancamentoContabilEntity>().Single(l => l.Origem == "Depreciacao" && l.IdOrigem == deMensal.Id);
            var partidas = banco.NoBanco(db => db.GetTable<PartidaContabil>().Where(p => p.IdLancamento == lancamento.Id).ToList());
            // The debit goes to the expense account with the cost centre, and the credit goes to
            // the accumulated account with none. Ordering by credit, with null as 0, puts the
            // debit first.
            Assert.Equal(new[] { (banco.ContaDespesa, (int?)banco.CentroDeCusto, (decimal?)180m, (decimal?)null), (banco.ContaDepreciacao, (int?)null, (decimal?)null, (decimal?)180m) },
                         partidas.OrderBy(p => p.ValorCredito ?? 0).Select(p => (p.IdContaContabil, p.IdCentroDeCusto, p.ValorDebito, p.ValorCredito)));

            // The same month again is refused for the monthly item; the yearly one has its year's quota.
            janeiro.DataDeReferencia = new DateTime(2025, 1, 15);
            // 15 Jan is in the same month as 31 Jan for the monthly item, and in the same
            // agricultural year for the yearly one. Both refusals come in one fault, and nothing
            // is added.
            Assert.Equal(new[] { "Depreciação do item CAMINHÃO BASCULANTE já contabilizada no período!", "Depreciação do item GALPÃO DE MÁQUINAS já contabilizada no período!" },
                         falha(() => servico.ContabilizaDepreciacoes(banco.Sessao, janeiro)).Split('\n'));
            // February is a new period for the monthly item, so a second row is written.
            servico.ContabilizaDepreciacoes(banco.Sessao, new ContabilizacaoDeDepreciacoesDTO { DataDeReferencia = new DateTime(2025, 2, 28), IdsItensDeImobilizado = new List<int> { mensal } });
            Assert.Equal(2, depreciacoes(mensal).Count);
            var destesItens = depreciacoes(mensal).Concat(depreciacoes(anual)).Select(d => d.Id).ToList();

            // Deleting by date alone (null year) removes the January monthly row and the yearly
            // row dated 31 Jan, along with their entries. The February row stays.
            servico.ExcluiContabilizacaoDeDepreciacoes(banco.Sessao, null, new DateTime(2025, 1, 31), new[] { mensal, anual });
            Assert.Equal(new[] { new DateTime(2025, 2, 28) }, depreciacoes(mensal).Select(d => d.DataDeReferencia));
            Assert.Empty(depreciacoes(anual));
            Assert.DoesNotContain(banco.Linhas<LancamentoContabilEntity>(), l => l.Id == lancamento.Id);
            // Deleting by agricultural year with no date removes the remaining February row.
            servico.ExcluiContabilizacaoDeDepreciacoes(banco.Sessao, banco.Ano, null, new[] { mensal });
            Assert.Empty(depreciacoes(mensal));
            Assert.DoesNotContain(banco.Linhas<LancamentoContabilEntity>(), l => l.Origem == "Depreciacao" && destesItens.Contains(l.IdOrigem));
        }

        [Fact]
        public void depreciacao_sem_parametros_recusada_e_limitada_ao_valor_depreciavel()
        {
            int incompleto = item("ROÇADEIRA");
            // Both sides are sorted because the order of these messages is not asserted. Each
            // missing parameter gets its own message, and the unknown id 9999 adds one more.
            Assert.Equal(new[] { "Item ROÇADEIRA sem aquisição até a data de referência!", "Item ROÇADEIRA sem valor de aquisição!", "Item ROÇADEIRA sem vida útil!",
                                 "Item ROÇADEIRA sem frequência de depreciação!", "Item ROÇADEIRA sem contas de depreciação!", "Item do imobilizado 9999 não encontrado!" }.OrderBy(e => e),
                         falha(() => servico.ContabilizaDepreciacoes(banco.Sessao, new ContabilizacaoDeDepreciacoesDTO
                         {
                             DataDeReferencia = new DateTime(2025, 1, 31), IdsItensDeImobilizado = new List<int> { incompleto, 9999 }
                         })).Split('\n').OrderBy(e => e));
            // A date in no agricultural year gives only this message. The item's own missing
            // parameters are not reported alongside it.
            Assert.Equal("Ano agrícola da depreciação não encontrado!", falha(() => servico.ContabilizaDepreciacoes(banco.Sessao, new ContabilizacaoDeDepreciacoesDTO
            {
                DataDeReferencia = new DateTime(2030, 1, 31), IdsItensDeImobilizado = new List<int> { incompleto }
            })));

            // 1000 less 10% over one year: 900 in the first year, nothing once it is reached.
            int curto = depreciavel("FERRAMENTAL", "ANUAL", 1000m, 1);
            // Gives 31 Dec 2025 an agricultural year. Without it, the second call would fault on
            // the missing year.
            banco.Grava(new AnoAgricolaEntity { AnoFormatado = "2025/2026", DataInicial = new DateTime(2025, 7, 1), DataFinal = new DateTime(2026, 6, 30) });
            servico.ContabilizaDepreciacoes(banco.Sessao, new ContabilizacaoDeDepreciacoesDTO { DataDeReferencia = new DateTime(2024, 12, 31), IdsItensDeImobilizado = new List<int> { curto } });
            // The item is already at its 900 limit, so this call adds no row and raises no fault.
            servico.ContabilizaDepreciacoes(banco.Sessao, new ContabilizacaoDeDepreciacoesDTO { DataDeReferencia = new DateTime(2025, 12, 31), IdsItensDeImobilizado = new List<int> { curto } });
            Assert.Equal(new[] { 900m }, depreciacoes(curto).Select(d => d.Valor));
            // The refused calls wrote nothing for the incomplete item.
            Assert.Empty(banco.Linhas<DepreciacaoDeItemDeImobilizadoEntity>().Where(d => d.IdItemDeImobilizado == incompleto));
        }

        [Fact]
        public void parametros_de_depreciacao_aplicados_a_todos_os_itens_listados()
        {
            int a = item("MOTO 1"), b = item("MOTO 2");
            // Each setter applies its value to every id in the array.
            servico.SalvaFrequenciaDeDepreciacao(banco.Sessao, new[] { a, b }, "ANUAL");
            servico.SalvaVidaUtil(banco.Sessao, new[] { a, b }, 8);
            servico.SalvaCentroDeCustoDepreciacao(banco.Sessao, new[] { a, b }, banco.CentroDeCusto);
            // Passing null clears the useful life, and only for b.
            servico.SalvaVidaUtil(banco.Sessao, new[] { b }, null);
            var itens = banco.Linhas<ItemDeImobilizadoEntity>().Where(i => i.Id == a || i.Id == b).OrderBy(i => i.Id)
                             .Select(i => (i.FrequenciaDeDepreciacao, i.VidaUtil, i.IdCentroDeCustoDepreciacao));
            Assert.Equal(new[] { ("ANUAL", (int?)8, (int?)banco.CentroDeCusto), ("ANUAL", (int?)null, (int?)banco.CentroDeCusto) }, itens);

            Assert.Equal("Frequência de depreciação deve ser MENSAL ou ANUAL!", falha(() => servico.SalvaFrequenciaDeDepreciacao(banco.Sessao, new[] { a }, "DIARIA")));
            Assert.Equal("Vida útil deve ser maior que zero!", falha(() => servico.SalvaVidaUtil(banco.Sessao, new[] { a }, -1)));
            // One unknown id refuses the whole call. Item a keeps its life of 8, as the next line
            // checks, so nothing was applied.
            Assert.Equal("Item do imobilizado não encontrado!", falha(() => servico.SalvaVidaUtil(banco.Sessao, new[] { a, 9999 }, 3)));
            Assert.Equal(8, banco.Linhas<ItemDeImobilizadoEntity>().Single(i => i.Id == a).VidaUtil);
        }

        /// <summary>
        /// The contract opens on a SOAP host (on its own thread, as Mono needs) and its entities and
        /// DTOs cross it both ways.
        /// </summary>
        [Fact]
        public void Contrato_atende_pelo_host_soap()
        {
            // Binding port 0 lets the operating system pick a free port. The port is read back and
            // the listener stopped so the host can bind it.
            var ouvinte = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
            ouvinte.Start();
            var endereco = new Uri("http://127.0.0.1:" + ((System.Net.IPEndPoint)ouvinte.LocalEndpoint).Port + "/ws/v1/ImobilizadoService.svc");
            ouvinte.Stop();
            var host = new ServiceHost(typeof(ImobilizadoService), endereco);
            // The empty relative address puts the endpoint at the base address itself.
            host.AddServiceEndpoint(typeof(IImobilizadoService), new BasicHttpBinding(), "");
            var abertura = new System.Threading.Thread(() => host.Open());
            abertura.Start();
            // Join waits until Open has returned, so the host is listening before the first client
            // call.
            abertura.Join();
            var fabrica = new ChannelFactory<IImobilizadoService>(new BasicHttpBinding(), new EndpointAddress(endereco));
            try
            {
                var cliente = fabrica.CreateChannel();
                // The id the server returns is sent back to it in the item save below.
                var categoria = cliente.SalvaCategoriaDeImobilizado(banco.Sessao, new CategoriaDeImobilizado { Nome = "GERADORES", ConsomeCombustivel = true });
                int id = cliente.SalvaItemDeImobilizado(banco.Sessao, new ItemDeImobilizadoDTO { Descricao = "GERADOR 50KVA", IdEmpresa = banco.Empresa, Ativo = true, IdCategoria = categoria.Id }).Id;
                Assert.Equal("GERADORES", cliente.ConsultaItemDeImobilizado(banco.Sessao, id).NomeDaCategoria);
                Assert.Contains(cliente.ListaCategoriasDeImobilizado(banco.Sessao), c => c.Id == categoria.Id && c.ConsomeCombustivel);
            }
            finally
            {
                // Abort, in the finally block, releases the channel factory and the host even when
                // an assertion failed, without waiting for a graceful close.
                fabrica.Abort();
                host.Abort();
            }
        }

        [Fact]
        public void imoveis_rurais_salvos_listados_e_excluidos_mas_nao_com_lancamentos()
        {
            int sede = servico.SalvaImovelRural(banco.Sessao, new ImovelRuralDTO { Nome = "FAZENDA SEDE", IdEmpresa = banco.Empresa, Ativo = true }).Id;
            // The second property is inactive.
            int retiro = servico.SalvaImovelRural(banco.Sessao, new ImovelRuralDTO { Nome = "RETIRO", IdEmpresa = banco.Empresa, Ativo = false }).Id;
            var consultado = servico.ConsultaImovelRural(banco.Sessao, sede);
            Assert.Equal(("FAZENDA SEDE", "FAZENDAS REUNIDAS", true), (consultado.Nome, consultado.NomeDaEmpresa, consultado.Ativo));
            consultado.Nome = "FAZENDA SEDE I";
            servico.SalvaImovelRural(banco.Sessao, consultado);

            // Only active properties of the company can take entries, so RETIRO is left out. The
            // new name confirms the update.
            Assert.Equal(new[] { "FAZENDA SEDE I" }, servico.ListaImoveisHabilitadosParaLancamentos(banco.Sessao, banco.Empresa).Imoveis.Select(i => i.Nome));
            // IncluirInativos brings RETIRO back.
            Assert.Equal(new[] { "FAZENDA SEDE I", "RETIRO" }, servico.ListaImoveisRurais(banco.Sessao, new FiltroDeImoveisRuraisDTO { IdEmpresa = banco.Empresa, IncluirInativos = true }).Imoveis.Select(i => i.Nome));
            // A company with no properties gives an empty list, not a fault.
            Assert.Empty(servico.ListaImoveisHabilitadosParaLancamentos(banco.Sessao, 999).Imoveis);
            // Both messages come in one fault, one per line.
            Assert.Equal(new[] { "Nome não informado!", "Empresa não informada!" },
                         falha(() => servico.SalvaImovelRural(banco.Sessao, new ImovelRuralDTO { IdEmpresa = 999 })).Split('\n'));

            // A property named by an entry is kept, and so is the other one of the call.
            var lancamento = new LancamentoContabilEntity { IdEmpresa = banco.Empresa, IdAnoAgricola = banco.Ano, DataReferencia = new DateTime(2025, 1, 5), Historico = "X", Origem = "Manual", Valor = 1 };
            banco.Grava(lancamento);
            // The partida names FAZENDA SEDE, which ties an entry to that property.
            banco.Grava(new PartidaContabil { IdLancamento = lancamento.Id, IdContaContabil = banco.ContaDespesa, ValorDebito = 1, IdImovelRural = sede });
            // The fault names the property that has entries.
            Assert.Equal("O imóvel FAZENDA SEDE I possui lançamentos e não pode ser excluído!", falha(() => servico.ExcluiImoveisRurais(banco.Sessao, new[] { retiro, sede })));
            // RETIRO comes first in the array yet is still there, so a refused call deletes
            // nothing.
            Assert.NotNull(servico.ConsultaImovelRural(banco.Sessao, retiro));
            // On its own, the property without entries is deleted.
            servico.ExcluiImoveisRurais(banco.Sessao, new[] { retiro });
            Assert.Null(servico.ConsultaImovelRural(banco.Sessao, retiro));
        }
    }
}
