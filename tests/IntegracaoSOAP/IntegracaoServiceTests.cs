/*
 * Tests of IntegracaoService, mostly called directly and once through a SOAP host. The fixture
 * builds a fresh main database and logs in as the administrator to get a session id. It also
 * rebuilds a second, origin database from a SQL script. Tests add purchase rows to the origin
 * database through NaOrigem, write rows to the main database with Grava, and read them back with
 * Linhas. Together the tests cover: integration parameters and the origin connection test, reading
 * purchases into accounting entries and exceptions, data imports parsed by their reader, and
 * exports of payments and receipts. Every test shares one database and xUnit does not fix their
 * order, so each assertion holds whichever test ran first.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.ServiceModel;
using System.Text;
using DataAccess.Context;
using DataAccess.Entity;
using DataAccess.Reader;
using DataTransfer.DTO;
using Domain.entity;
using VeldeVik.services;
using Xunit;

namespace Tests.IntegracaoSOAP
{
    /// <summary>
    /// A fresh TESTE_INTEGRACAO_SOAP database with a company, an agricultural year, a business unit
    /// and its cost centre, the accounts of the fleet purchases and a session from the
    /// administrator's login; and the DORNEVO origin, a second stand-in database loaded from
    /// stubs/DORNEVO/Compras.sql.
    /// </summary>
    public class BancoDeIntegracaoFixture
    {
        public const string Banco = "TESTE_INTEGRACAO_SOAP";
        /// <summary>
        /// Session id from the administrator's login, passed as the first argument of every service
        /// call. Imports and exports record the user name ADMINISTRADOR from it.
        /// </summary>
        public readonly string Sessao;
        public readonly int Empresa, Unidade, CentroDeCusto, Ano, ContaDespesa, ContaFornecedores;
        /// <summary>
        /// Connection details of the origin database. Its Servidor is the same folder whose files
        /// the constructor deletes, so the origin database is rebuilt on each run.
        /// </summary>
        public readonly ParametrosDeIntegracaoFrotasDTO.Origem Origem = new ParametrosDeIntegracaoFrotasDTO.Origem
        {
            Servidor = "BancosDeTeste", BancoDeDados = "TESTE_DORNEVO_ORIGEM", Usuario = "jmk", Senha = "jmk"
        };

        public BancoDeIntegracaoFixture()
        {
            Environment.CurrentDirectory = AppDomain.CurrentDomain.BaseDirectory;
            string pasta = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "BancosDeTeste");
            if (Directory.Exists(pasta))
                foreach (string arquivo in Directory.GetFiles(pasta, Banco + "*").Concat(Directory.GetFiles(pasta, Origem.BancoDeDados + "*")))
                    File.Delete(arquivo);
            AppDataContext.CheckSchemas();
            // Runs the whole script as one non-query command before any other setup. The later
            // INSERTs into Compras rely on the table it creates.
            NaOrigem(File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "DORNEVO", "Compras.sql")));

            var empresa = new EmpresaEntity { Nome = "FAZENDAS REUNIDAS", Ativa = true };
            var unidade = new UnidadeDeNegocioEntity { Nome = "GRÃOS", Ativa = true };
            var ano = new AnoAgricolaEntity { AnoFormatado = "2024/2025", DataInicial = new DateTime(2024, 7, 1), DataFinal = new DateTime(2025, 6, 30) };
            var despesa = new ContaContabilEntity { Nome = "COMBUSTÍVEIS E PNEUS", CodigoReduzido = 4301, Grau = 5 };
            var fornecedores = new ContaContabilEntity { Nome = "FORNECEDORES A PAGAR", CodigoReduzido = 2101, Grau = 5 };
            // First batch. The cost centre is saved afterwards because it needs the unit's Id,
            // which this submit fills in.
            Grava(empresa, unidade, ano, despesa, fornecedores);
            var centro = new CentroDeCustoEntity { Nome = "FROTA", Ativo = true, IdUnidade = unidade.Id };
            Grava(centro);
            Empresa = empresa.Id; Unidade = unidade.Id; CentroDeCusto = centro.Id; Ano = ano.Id;
            ContaDespesa = despesa.Id; ContaFornecedores = fornecedores.Id;
            // Logs in only after the data exists. The returned SessionId is the only value kept
            // from the login.
            Sessao = new AutenticacaoService().Autentica(new CredenciaisDeUsuario { NomeDoBancoDeDados = Banco, NomeDoUsuario = "ADMINISTRADOR",
                                                                                    SenhaDoUsuario = "ADMIN", NomeDoComputadorCliente = "TESTE" }, false).SessionId;
        }

        /// <summary>
        /// Runs SQL on the DORNEVO origin database, its parameters as @p0, @p1...
        /// </summary>
        public void NaOrigem(string sql, params object[] valores)
        {
            // Opens a new connection for each call and binds the values by position. For example,
            // the six values of the purchase insert fill @p0 to @p5.
            using (var conexao = ComprasDORNEVOReader.AbreConexao(Origem))
            using (var comando = conexao.CreateCommand())
            {
                comando.CommandText = sql;
                for (int i = 0; i < valores.Length; i++)
                    comando.AddParameter("@p" + i, valores[i]);
                comando.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Opens a unit of work without a session, runs the work and always finalizes. Any result
        /// must already be materialized when trabalho returns, because the context is gone
        /// afterwards.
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

        public void Grava(params BasicEntity[] linhas)
        {
            // All rows are inserted in one submit. Their Id values are read by callers after Grava
            // returns.
            NoBanco(db =>
            {
                foreach (var linha in linhas)
                    db.GetTable(linha.GetType()).InsertOnSubmit(linha);
                db.SubmitChanges();
                return 0;
            });
        }

        /// <summary>
        /// ToList runs inside NoBanco so the rows are loaded before FinalizeWork closes the
        /// context.
        /// </summary>
        public List<T> Linhas<T>() where T : class => NoBanco(db => db.GetTable<T>().ToList());
    }

    /// <summary>
    /// The jobs of IntegracaoService, called as the SOAP host calls them.
    /// </summary>
    public class IntegracaoServiceTests : IClassFixture<BancoDeIntegracaoFixture>
    {
        private readonly BancoDeIntegracaoFixture banco;
        /// <summary>
        /// xUnit creates a new test-class instance for each test, so each test gets its own service
        /// object while the database is shared.
        /// </summary>
        private readonly IntegracaoService servico = new IntegracaoService();

        public IntegracaoServiceTests(BancoDeIntegracaoFixture banco)
        {
            this.banco = banco;
        }

        /// <summary>
        /// Every rule debits the expense account and credits the suppliers account on the FROTA
        /// cost centre; only the category varies.
        /// </summary>
        private RegraDeContabilizacaoDeComprasJMKDTO regra(string categoria) => new RegraDeContabilizacaoDeComprasJMKDTO
        {
            Categoria = categoria, IdContaContabilDebito = banco.ContaDespesa, IdCentroDeCusto = banco.CentroDeCusto, IdContaContabilCredito = banco.ContaFornecedores
        };

        /// <summary>
        /// Saves the full parameters with one rule per category. A save replaces the rule list, so
        /// saving one category leaves one rule even if another test saved two before.
        /// </summary>
        private void salvaParametros(params string[] categorias) => servico.SalvaParametrosDeIntegracaoDORNEVO(banco.Sessao, new ParametrosDeIntegracaoFrotasDTO
        {
            IdEmpresa = banco.Empresa, BancoDeDadosDeOrigem = banco.Origem, RegrasDeContabilizacaoDeCompras = categorias.Select(regra).ToList()
        });

        [Fact]
        public void parametros_salvos_consultados_e_conexao_testada()
        {
            salvaParametros("COMBUSTIVEL");
            var lidos = servico.ConsultaParametrosDeIntegracaoFrotas(banco.Sessao);
            Assert.Equal((banco.Empresa, "BancosDeTeste", "TESTE_DORNEVO_ORIGEM", "jmk"), (lidos.IdEmpresa.Value, lidos.BancoDeDadosDeOrigem.Servidor, lidos.BancoDeDadosDeOrigem.BancoDeDados, lidos.BancoDeDadosDeOrigem.Usuario));
            var lida = Assert.Single(servico.ListaRegrasDeContabilizacaoDeCompraDORNEVO(banco.Sessao));
            Assert.Equal(("COMBUSTIVEL", banco.ContaDespesa, banco.CentroDeCusto, banco.ContaFornecedores), (lida.Categoria, lida.IdContaContabilDebito, lida.IdCentroDeCusto.Value, lida.IdContaContabilCredito));
            // Saving the parameters also records a transaction row for the parameters screen.
            Assert.Contains(banco.Linhas<TransacaoRealizadaEntity>(), t => t.Tela == Constants.Constants.Tela.ParametrosDeIntegracaoFrotas);

            // A reachable origin returns without a fault.
            servico.TestaConexaoComBancoDeDadosDeOrigem(banco.Sessao, banco.Origem);
            // A server the provider can't reach: the fault carries the provider's reason.
            var inacessivel = new ParametrosDeIntegracaoFrotasDTO.Origem { Servidor = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Tests.dll", "x"), BancoDeDados = "JMK" };
            Assert.False(string.IsNullOrWhiteSpace(Assert.Throws<FaultException>(() => servico.TestaConexaoComBancoDeDadosDeOrigem(banco.Sessao, inacessivel)).Message));
            Assert.Equal("Servidor e banco de dados de origem não informados!",
                         Assert.Throws<FaultException>(() => servico.TestaConexaoComBancoDeDadosDeOrigem(banco.Sessao, new ParametrosDeIntegracaoFrotasDTO.Origem())).Message);

            // The two categories differ only in case and a trailing space, yet the service counts
            // them as one and names it in upper case.
            var repetidas = new ParametrosDeIntegracaoFrotasDTO { IdEmpresa = banco.Empresa, BancoDeDadosDeOrigem = banco.Origem, RegrasDeContabilizacaoDeCompras = new[] { regra("PNEUS"), regra("pneus ") }.ToList() };
            Assert.Equal("Categoria PNEUS com mais de uma regra de contabilização!", Assert.Throws<FaultException>(() => servico.SalvaParametrosDeIntegracaoDORNEVO(banco.Sessao, repetidas)).Message);
            // The refused save left the rule saved earlier in this test untouched.
            Assert.Single(servico.ListaRegrasDeContabilizacaoDeCompraDORNEVO(banco.Sessao));
        }

        /// <summary>
        /// The contract opens on a SOAP host (on its own thread, as Mono needs) and its nested origin,
        /// id lists, trees and file contents cross it.
        /// </summary>
        [Fact]
        public void Contrato_atende_pelo_host_soap()
        {
            // Same free-port trick as the fleet fixture: take a port from the system, release it,
            // and hand it to the host.
            var ouvinte = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
            ouvinte.Start();
            var endereco = new Uri("http://127.0.0.1:" + ((System.Net.IPEndPoint)ouvinte.LocalEndpoint).Port + "/ws/v1/IntegracaoService.svc");
            ouvinte.Stop();
            var host = new ServiceHost(typeof(IntegracaoService), endereco);
            // BasicHttpBinding gives a SOAP endpoint; the channel factory below uses the same
            // binding so the client and the host agree.
            host.AddServiceEndpoint(typeof(IIntegracaoService), new BasicHttpBinding(), "");
            var abertura = new System.Threading.Thread(() => host.Open());
            abertura.Start();
            abertura.Join();
            var fabrica = new ChannelFactory<IIntegracaoService>(new BasicHttpBinding(), new EndpointAddress(endereco));
            try
            {
                var cliente = fabrica.CreateChannel();
                cliente.TestaConexaoComBancoDeDadosDeOrigem(banco.Sessao, banco.Origem);
                // An id that matches no exception. The call must still return without a fault,
                // which shows an int array crosses the contract.
                cliente.ReprocessaExcecoesFrotas(banco.Sessao, new[] { 9999 });
                var arquivo = Encoding.UTF8.GetBytes("Ingredient;Loaded, kg\nSOJA;40\n");
                int id = cliente.SalvaImportacaoDeDados(banco.Sessao, new ImportacaoDeDadosDTO { Tipo = "DG8000IC", Ano = 2024, Mes = 12, NomeDoArquivo = "soja.csv", Conteudo = arquivo });
                Assert.Equal(arquivo, cliente.ConsultaImportacaoDeDados(banco.Sessao, id).Conteudo);
                // Single holds whichever test runs first, since every stored import has the
                // DG8000IC type and refused imports are not stored.
                Assert.Contains(cliente.ListaArvoreDeImportacoesDeDados(banco.Sessao).Tipos.Single().Anos, a => a.Ano == 2024 && a.Meses.SequenceEqual(new[] { 12 }));
            }
            finally
            {
                // Both are aborted in finally, so a failed assertion does not leave the port held.
                fabrica.Abort();
                host.Abort();
            }
        }

        [Fact]
        public void leitura_contabiliza_compras_e_excecao_reprocessada_apos_a_regra()
        {
            salvaParametros("COMBUSTIVEL");
            const string compra = "INSERT INTO Compras (DataDeInclusao, Data, Documento, Fornecedor, Categoria, Valor) VALUES (@p0, @p1, @p2, @p3, @p4, @p5)";
            // The inclusion time is ten minutes in the past, so the next read, which takes what
            // was entered since the last read, picks it up. The lowercase category still matches
            // the COMBUSTIVEL rule.
            banco.NaOrigem(compra, DateTime.Now.AddMinutes(-10), new DateTime(2025, 3, 10), "NF 101", "POSTO RODOVIA", "combustivel", 500m);
            // PNEUS has no rule yet, so this purchase becomes an exception.
            banco.NaOrigem(compra, DateTime.Now.AddMinutes(-10), new DateTime(2025, 3, 12), "NF 102", "PNEUS SUL", "PNEUS", 1200m);

            // The count includes every purchase read, whether it was accounted or turned into an
            // exception.
            Assert.Equal(2, servico.RealizaLeituraImediataFrotas(banco.Sessao));
            var lancamento = Assert.Single(banco.Linhas<LancamentoContabilEntity>().Where(l => l.Origem == "CompraFrotas"));
            // The entry is filed under the fixture's agricultural year, which contains the
            // purchase date. It keeps the purchase's date, value and document.
            Assert.Equal((banco.Empresa, banco.Ano, new DateTime(2025, 3, 10), 500m, "NF 101"), (lancamento.IdEmpresa, lancamento.IdAnoAgricola, lancamento.DataReferencia, lancamento.Valor.Value, lancamento.NumeroDocumento));
            var excecao = Assert.Single(servico.ListaExcecoesFrotas(banco.Sessao));
            Assert.Equal(("NF 102", "PNEUS SUL", 1200m, "Nenhuma regra de contabilização para a categoria PNEUS!"), (excecao.Documento, excecao.Fornecedor, excecao.Valor, excecao.Motivo));
            // The read is listed under today's date with two purchases and one failure. A range
            // starting tomorrow lists none.
            var leitura = Assert.Single(servico.ListaLeiturasFrotas(banco.Sessao, DateTime.Today, DateTime.Today));
            Assert.Equal((2, 1), (leitura.QuantidadeDeCompras, leitura.QuantidadeDeFalhas));
            Assert.Empty(servico.ListaLeiturasFrotas(banco.Sessao, DateTime.Today.AddDays(1), DateTime.Today.AddDays(2)));

            // Only what was entered since the last read.
            Assert.Equal(0, servico.RealizaLeituraImediataFrotas(banco.Sessao));

            // Reprocessing before the rule exists leaves the exception in place.
            servico.ReprocessaExcecoesFrotas(banco.Sessao, new[] { excecao.Id });
            Assert.Single(servico.ListaExcecoesFrotas(banco.Sessao));
            salvaParametros("COMBUSTIVEL", "PNEUS");
            // With a PNEUS rule saved, reprocessing turns the exception into a second entry, so
            // the list empties. The entries then hold 500 and 1200 in Id order.
            servico.ReprocessaExcecoesFrotas(banco.Sessao, new[] { excecao.Id });
            Assert.Empty(servico.ListaExcecoesFrotas(banco.Sessao));
            Assert.Equal(new[] { 500m, 1200m }, banco.Linhas<LancamentoContabilEntity>().Where(l => l.Origem == "CompraFrotas").OrderBy(l => l.Id).Select(l => l.Valor.Value));
        }

        [Fact]
        public void importacao_lida_pelo_motor_e_registrada_ou_recusada_com_o_erro_do_motor()
        {
            // A title line comes before the header, so the reader must look for the header past
            // the first line. The import through the SOAP host has its header on the first line.
            var arquivo = Encoding.UTF8.GetBytes("Ingredient consumption\nIngredient;Planned, kg;Loaded, kg\nMILHO;100;99.5\n");
            int id = servico.SalvaImportacaoDeDados(banco.Sessao, new ImportacaoDeDadosDTO { Tipo = "DG8000IC", Ano = 2025, Mes = 3, NomeDoArquivo = "consumo.csv", Conteudo = arquivo });
            var no = Assert.Single(servico.ListaArvoreDeImportacoesDeDados(banco.Sessao).Tipos);
            Assert.Equal("DG8000IC", no.Tipo);
            // Only month 3 appears for that year, because the refused month-4 files below are
            // never stored.
            Assert.Equal(new[] { 3 }, no.Anos.Single(a => a.Ano == 2025).Meses);
            var listada = Assert.Single(servico.ListaImportacoesDeDados(banco.Sessao, "DG8000IC", 2025, 3).Importacoes);
            // The listing records the session's user as the importer.
            Assert.Equal((id, "consumo.csv", "ADMINISTRADOR"), (listada.Id, listada.NomeDoArquivo, listada.NomeDoUsuario));
            // The stored content comes back byte for byte.
            Assert.Equal(arquivo, servico.ConsultaImportacaoDeDados(banco.Sessao, id).Conteudo);

            var semCabecalho = new ImportacaoDeDadosDTO { Tipo = "DG8000IC", Ano = 2025, Mes = 4, NomeDoArquivo = "x.csv", Conteudo = Encoding.UTF8.GetBytes("x;y\n") };
            Assert.StartsWith("Cabeçalho não encontrado", Assert.Throws<FaultException>(() => servico.SalvaImportacaoDeDados(banco.Sessao, semCabecalho)).Message);
            // The feed mill's report is refused by its reader before any lookup.
            var semCarregamento = new ImportacaoDeDadosDTO { Tipo = "DG80000", Ano = 2025, Mes = 4, NomeDoArquivo = "tratos.csv", Conteudo = Encoding.UTF8.GetBytes("relatorio\n") };
            // This type is read by a different reader, which rejects a file with no load records.
            Assert.Equal("O arquivo não contém nenhum carregamento!", Assert.Throws<FaultException>(() => servico.SalvaImportacaoDeDados(banco.Sessao, semCarregamento)).Message);
            // Neither refused file left a row.
            Assert.DoesNotContain(banco.Linhas<ImportacaoDeDadosEntity>(), i => i.Mes == 4);
        }

        [Fact]
        public void pagamentos_e_recebimentos_do_periodo_exportados_e_registrados()
        {
            var pagar = new ContaAPagar { ValorPrincipal = 800m, DataEmissao = new DateTime(2025, 2, 1) };
            // A receivable in the fixture's business unit.
            var receber = new ContaAReceber { IdEmpresa = banco.Empresa, IdCliente = 1, IdAnoAgricola = banco.Ano, IdUnidadeDeNegocio = banco.Unidade, IdMoeda = 1, NumeroParcela = 1,
                                              DataVencimento = new DateTime(2025, 3, 5), DataFluxoDeCaixa = new DateTime(2025, 3, 5), ValorPrincipal = 300m };
            // A receivable in another unit id, which the unit filter must exclude from the export.
            var deOutraUnidade = new ContaAReceber { IdEmpresa = banco.Empresa, IdCliente = 1, IdAnoAgricola = banco.Ano, IdUnidadeDeNegocio = banco.Unidade + 1, IdMoeda = 1, NumeroParcela = 1,
                                                     DataVencimento = new DateTime(2025, 3, 5), DataFluxoDeCaixa = new DateTime(2025, 3, 5), ValorPrincipal = 90m };
            banco.Grava(pagar, receber, deOutraUnidade);
            // One payment falls in the period and includes interest; the other falls in the
            // following month. Both receipts fall in the period, but in different units.
            banco.Grava(new PagamentoDeTituloEntity { IdContaAPagar = pagar.Id, DataPagamento = new DateTime(2025, 3, 10), ValorPrincipal = 800m, ValorDosJuros = 12.5m, ValorPago = 812.5m },
                        new PagamentoDeTituloEntity { IdContaAPagar = pagar.Id, DataPagamento = new DateTime(2025, 4, 1), ValorPrincipal = 1m, ValorPago = 1m },
                        new RecebimentoDeTituloEntity { IdContaAReceber = receber.Id, DataRecebimento = new DateTime(2025, 3, 31), ValorPrincipal = 300m, ValorRecebido = 300m },
                        new RecebimentoDeTituloEntity { IdContaAReceber = deOutraUnidade.Id, DataRecebimento = new DateTime(2025, 3, 20), ValorPrincipal = 90m, ValorRecebido = 90m });
            var marco = new ParametrosDeExportacaoDeDadosDTO { DataInicial = new DateTime(2025, 3, 1), DataFinal = new DateTime(2025, 3, 31), IdUnidadeDeNegocio = banco.Unidade };

            var pagamentos = servico.ExportaPagamentos(banco.Sessao, marco);
            // Each line is id, ISO date and amount with two decimals and a dot. The amount is
            // ValorPago (800 + 12.5 = 812.50), not the principal, and the payment from the
            // following month is absent.
            Assert.Equal(pagar.Id + ";2025-03-10;812.50\n", Encoding.UTF8.GetString(pagamentos.Conteudo));
            var recebimentos = servico.ExportaRecebimentos(banco.Sessao, marco);
            // The receipt on the last day of the period is included, so the end bound is
            // inclusive. The file name joins the type with both period bounds; year and month come
            // from the start date.
            Assert.Equal((receber.Id + ";2025-03-31;300.00\n", "RECEBIMENTOS_20250301_20250331.txt", 2025, 3, banco.Unidade),
                         (Encoding.UTF8.GetString(recebimentos.Conteudo), recebimentos.NomeDoArquivo, recebimentos.Ano, recebimentos.Mes, recebimentos.IdUnidadeDeNegocio.Value));

            // Both export types appear in the tree, in this order.
            Assert.Equal(new[] { "PAGAMENTOS", "RECEBIMENTOS" }, servico.ListaArvoreDeExportacoesDeDados(banco.Sessao).Tipos.Select(t => t.Tipo));
            var listada = Assert.Single(servico.ListaExportacoesDeDados(banco.Sessao, "RECEBIMENTOS", 2025, 3, banco.Unidade).Exportacoes);
            // The listing leaves Conteudo null; the content is fetched by id through
            // ConsultaExportacaoDeDados.
            Assert.Equal((recebimentos.Id, "ADMINISTRADOR", null), (listada.Id, listada.NomeDoUsuario, listada.Conteudo));
            Assert.Empty(servico.ListaExportacoesDeDados(banco.Sessao, "RECEBIMENTOS", 2025, 3, banco.Unidade + 1).Exportacoes);
            Assert.Equal(pagamentos.Conteudo, servico.ConsultaExportacaoDeDados(banco.Sessao, pagamentos.Id).Conteudo);
            // A start date after the end date is refused with a fault.
            Assert.Equal("Período da exportação inválido!", Assert.Throws<FaultException>(() => servico.ExportaPagamentos(banco.Sessao, new ParametrosDeExportacaoDeDadosDTO
            {
                DataInicial = new DateTime(2025, 3, 31), DataFinal = new DateTime(2025, 3, 1)
            })).Message);
        }
    }
}
