/*
 * Integration tests for the repositories and readers on the TESTE_INTEGRACAO database. The
 * collection fixture clears the database files and checks the schemas once, and the collection
 * never runs in parallel with others. Each test works inside naUnidade, which opens a working unit
 * without a session, passes a new Repositorio and finalises the unit even on failure. Rows go in
 * through the context's tables or raw SQL. System parameters are read through a per-database
 * cache, which tests reset by setting ParametrosDeSistema to null whenever they need values just
 * written.
 */
using System;
using System.IO;
using System.Linq;
using DataAccess.Cache;
using DataAccess.Context;
using DataAccess.Entity;
using DataAccess.Reader;
using DataTransfer.DTO;
using Domain.BRANELORSmart;
using Xunit;

namespace Tests.Integracao
{
    /// <summary>
    /// Recreates the database TESTE_INTEGRACAO once per run. The collection runs alone, so no
    /// other fixture empties the databases' folder under it.
    /// </summary>
    public class BancoDeIntegracaoFixture
    {
        public BancoDeIntegracaoFixture()
        {
            // Relative paths then resolve against the test output folder.
            Environment.CurrentDirectory = AppDomain.CurrentDomain.BaseDirectory;
            string pasta = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "BancosDeTeste");
            // Deletes only files starting with TESTE_INTEGRACAO, so other databases in the folder
            // are untouched.
            if (Directory.Exists(pasta))
                foreach (string arquivo in Directory.GetFiles(pasta, "TESTE_INTEGRACAO*"))
                    File.Delete(arquivo);
            AppDataContext.CheckSchemas();
        }
    }

    /// <summary>
    /// DisableParallelization keeps this collection from running at the same time as any other test
    /// collection.
    /// </summary>
    [CollectionDefinition("Integracao", DisableParallelization = true)]
    public class IntegracaoCollection : ICollectionFixture<BancoDeIntegracaoFixture>
    {
    }

    [Collection("Integracao")]
    public class IntegracaoTests
    {
        private const string Banco = "TESTE_INTEGRACAO";

        /// <summary>
        /// The finally block runs FinalizeWork even when the work or an assertion throws, so no
        /// unit stays open for the next test.
        /// </summary>
        private static void naUnidade(Action<Repositorio> trabalho)
        {
            try
            {
                WorkingUnit.InitWithoutSession(Banco);
                trabalho(new Repositorio());
            }
            finally
            {
                WorkingUnit.FinalizeWork();
            }
        }

        /// <summary>
        /// Inserts rows of one type and submits them once through the repository.
        /// </summary>
        private static void insere<T>(params T[] linhas) where T : Domain.entity.BasicEntity
        {
            naUnidade(r =>
            {
                WorkingUnit.GetDb().GetTable<T>().InsertAllOnSubmit(linhas);
                r.SubmitChanges();
            });
        }

        [Fact]
        public void ParametrosLidosComoTextoNumeroEFlagESoPelaCacheAteSerDescartada()
        {
            // Covers a flag padded with spaces, a number with a dot for thousands and a comma for
            // decimals, and text that is no number.
            insere(new ParametroDeSistemaEntity { Nome = "T_BOOL", Valor = " sim " },
                   new ParametroDeSistemaEntity { Nome = "T_INT", Valor = "12" },
                   new ParametroDeSistemaEntity { Nome = "T_DEC", Valor = "1.234,5" },
                   new ParametroDeSistemaEntity { Nome = "T_NAO_NUMERO", Valor = "abc" });
            // Clears the cached parameters so the next read loads the rows just inserted.
            CacheProvider.RecuperaCache(Banco).ParametrosDeSistema = null;
            naUnidade(r =>
            {
                // " sim " reads as true. "1.234,5" becomes 1234.5. "abc" reads as the integer 0. A
                // missing name gives null as text and false as a flag.
                Assert.True(r.ParametrosDeSistema.ValorDeParametroAsBool("T_BOOL"));
                Assert.Equal(12, r.ParametrosDeSistema.ValorDeParametroAsInt("T_INT"));
                Assert.Equal(1234.5m, r.ParametrosDeSistema.ValorDeParametroAsDecimal("T_DEC"));
                Assert.Equal(0, r.ParametrosDeSistema.ValorDeParametroAsInt("T_NAO_NUMERO"));
                Assert.Null(r.ParametrosDeSistema.ValorDeParametro("T_INEXISTENTE"));
                Assert.False(r.ParametrosDeSistema.ValorDeParametroAsBool("T_INEXISTENTE"));

                var parametro = r.ParametrosDeSistema.ConsultaParametro("T_INT");
                parametro.Valor = "13";
                r.ParametrosDeSistema.SalvaParametro(parametro);
                r.SubmitChanges();
                // After save and submit, the value read is still 12 because the cache holds the
                // old one. Clearing the cache gives 13.
                Assert.Equal(12, r.ParametrosDeSistema.ValorDeParametroAsInt("T_INT"));
                CacheProvider.RecuperaCache(Banco).ParametrosDeSistema = null;
                Assert.Equal(13, r.ParametrosDeSistema.ValorDeParametroAsInt("T_INT"));

                var inexistente = new Domain.Administracao.ParametroDeSistemaBO { Id = 9999, Nome = "T_NOVO" };
                // Saving a parameter whose id is not stored throws a plain Exception.
                Assert.Throws<Exception>(() => r.ParametrosDeSistema.SalvaParametro(inexistente));
            });
        }

        [Fact]
        public void ParametrosDoBRANELORSmartGravadosComoJsonSoComEnderecoEToken()
        {
            naUnidade(r =>
            {
                CacheProvider.RecuperaCache(Banco).ParametrosDeSistema = null;
                // With the cache cleared and nothing saved, no integration parameters are found.
                Assert.Null(r.ParametrosDeIntegracaoBRANELORSmart.ConsultaParametros());

                var bo = new ParametrosDeIntegracaoBRANELORSmartBO { Repositorio = r };
                // The address is padded with spaces, which must be trimmed before storage.
                bo.Atualiza(new ParametrosDeIntegracaoBRANELORSmartDTO { EnderecoDoServidor = " http://127.0.0.1:9/ ", Token = "abc" });
                r.ParametrosDeIntegracaoBRANELORSmart.SalvaParametros(bo);
                r.SubmitChanges();
                CacheProvider.RecuperaCache(Banco).ParametrosDeSistema = null;

                // The parameters are stored as one JSON text under the system parameter
                // INTEGRACAO_CTASMART, holding the trimmed address and the token.
                Assert.Equal("{\"EnderecoDoServidor\":\"http://127.0.0.1:9/\",\"Token\":\"abc\"}",
                    r.ParametrosDeSistema.ValorDeParametro("INTEGRACAO_CTASMART"));
                var lido = r.ParametrosDeIntegracaoBRANELORSmart.ConsultaParametros();
                Assert.Equal("http://127.0.0.1:9/", lido.GeraDTO().EnderecoDoServidor);
                Assert.Equal("abc", lido.Token);
            });
        }

        [Fact]
        public void EventosBRANELORSmart_UltimoDaOrigemArvoreEDia_EAlteracaoDeEventoInexistenteRecusada()
        {
            naUnidade(r =>
            {
                // Covers two years, two origins on 5 Jan 2026, and exception text that is real,
                // whitespace-only or null.
                foreach (var (data, origem, excecoes) in new[] {
                    (new DateTime(2025, 12, 31, 23, 0, 0), "sincronizacao", "falha"),
                    (new DateTime(2026, 1, 5, 8, 0, 0), "sincronizacao", "  "),
                    (new DateTime(2026, 1, 5, 9, 0, 0), "remocaoManualDaFila", "removido"),
                    (new DateTime(2026, 2, 1, 7, 0, 0), "sincronizacao", null) })
                {
                    var evento = new EventoBRANELORSmartBO { DataEHora = data, Origem = origem, Excecoes = excecoes, NumeroDeItens = 1 };
                    r.EventosBRANELORSmart.SalvaEvento(evento);
                    r.SubmitChanges();
                    // Each submit gives its event an id.
                    Assert.True(evento.Id > 0);
                }

                // The latest event is the one with the highest date among events of that origin.
                // An origin with no events gives null.
                Assert.Equal(new DateTime(2026, 2, 1, 7, 0, 0), r.EventosBRANELORSmart.ConsultaUltimoEvento("sincronizacao").DataEHora);
                Assert.Null(r.EventosBRANELORSmart.ConsultaUltimoEvento("outra"));
                // Changing an event whose id is not stored throws.
                Assert.Throws<Exception>(() => r.EventosBRANELORSmart.SalvaEvento(new EventoBRANELORSmartBO { Id = 9999 }));

                var reader = new EventoBRANELORSmartReader();
                var arvore = reader.ListaArvore();
                // The tree groups events by year, then by month as MM/yyyy, then by day. January
                // 2026 has one day because both of its events fall on the 5th.
                Assert.Equal(new[] { 2025, 2026 }, arvore.Anos.Select(a => a.Ano));
                Assert.Equal(new[] { "01/2026", "02/2026" }, arvore.Anos[1].Meses.Select(m => m.Descricao));
                Assert.Single(arvore.Anos[1].Meses[0].Dias);

                var doDia = reader.ListaEventos(new DateTime(2026, 1, 5));
                // At 8:00 the whitespace-only text counts as no exceptions, while "removido" at
                // 9:00 counts as one.
                Assert.Equal(new[] { false, true }, doDia.OrderBy(e => e.DataEHora).Select(e => e.IsPossuiExcecoes));
            });
        }

        [Fact]
        public void SumarioDasFolhasDeServicosSoComFolhasFechadasPorMes()
        {
            naUnidade(r =>
            {
                var cliente = new ClienteFornecedorEntity { Nome = "CLIENTE A", Ativo = true };
                WorkingUnit.GetDb().GetTable<ClienteFornecedorEntity>().InsertOnSubmit(cliente);
                r.SubmitChanges();
                // The {0}–{3} placeholders become parameters. The two March sheets and one April
                // sheet are closed, and the other April sheet is open.
                WorkingUnit.GetDb().ExecuteCommand(
                    "INSERT INTO [FolhaDeServicos] ([IdEmpresa], [IdCliente], [DataDeReferencia], [Quantidade], [ValorTotal], [Situacao]) VALUES " +
                    "(1, {0}, {1}, 10, 100, N'Fechada'), (1, {0}, {2}, 5, 60, N'Fechada'), (1, {0}, {3}, 7, 70, N'Fechada'), (1, {0}, {3}, 99, 990, N'Aberta')",
                    cliente.Id, new DateTime(2026, 3, 2), new DateTime(2026, 3, 20), new DateTime(2026, 4, 1));

                // In March, 10 + 5 = 15 for quantity and 100 + 60 = 160 for value. April shows
                // only the closed 70, leaving out the open 990. May has no sheets, so it is null.
                var sumario = new SumarioFolhasDeServicosReader().ListaSumarioFolhasDeServicos().Single(s => s.Cliente == "CLIENTE A");
                Assert.Equal(2026, sumario.Ano);
                Assert.Equal(15m, sumario.Quantidade03);
                Assert.Equal(160m, sumario.Valor03);
                Assert.Equal(70m, sumario.Valor04);
                Assert.Null(sumario.Valor05);
            });
        }

        [Fact]
        public void EmpresasComUsuariosPermitidosSoQuandoOAcessoEControladoPorEmpresa()
        {
            var a = new EmpresaEntity { Nome = "A", RazaoSocial = "A LTDA", CnpjCpf = "12.345.678/0001-90", Ativa = true };
            var b = new EmpresaEntity { Nome = "B", Ativa = true };
            var usuario = new UsuarioEntity { Nome = "OPERADOR", Ativo = true };
            naUnidade(r =>
            {
                WorkingUnit.GetDb().GetTable<EmpresaEntity>().InsertAllOnSubmit(new[] { a, b });
                // The user is inserted by raw SQL, so its id is read back by name.
                WorkingUnit.GetDb().ExecuteCommand("INSERT INTO [Usuario] ([Nome], [Senha], [IdPerfil], [Ativo]) VALUES (N'OPERADOR', N'X', 1, 1)");
                r.SubmitChanges();
                usuario.Id = WorkingUnit.GetDb().GetTable<UsuarioEntity>().Single(u => u.Nome == "OPERADOR").Id;
                // Only company B grants the user a permission row.
                WorkingUnit.GetDb().GetTable<PermissaoDeAcessoAEmpresaEntity>().InsertOnSubmit(new PermissaoDeAcessoAEmpresaEntity { IdEmpresa = b.Id, IdUsuario = usuario.Id });
                WorkingUnit.GetDb().GetTable<ParametroDeSistemaEntity>().InsertOnSubmit(new ParametroDeSistemaEntity { Nome = "CONTROLAR_ACESSO_POR_EMPRESA", Valor = "N" });
                r.SubmitChanges();
            });
            naUnidade(r =>
            {
                CacheProvider.RecuperaCache(Banco).ParametrosDeSistema = null;
                var empresas = new EmpresaIntegracaoReader().ListaEmpresas();
                // The CNPJ comes back as digits only.
                Assert.Equal("12345678000190", empresas.Single(e => e.IdEmpresa == a.Id).CnpjCpf);
                // With the parameter set to N, the user is listed for company A even though no
                // permission row exists for it.
                Assert.Contains("OPERADOR", empresas.Single(e => e.IdEmpresa == a.Id).UsuariosAutorizados.Select(u => u.Nome));

                var parametro = r.ParametrosDeSistema.ConsultaParametro("CONTROLAR_ACESSO_POR_EMPRESA");
                parametro.Valor = "S";
                r.ParametrosDeSistema.SalvaParametro(parametro);
                r.SubmitChanges();
                CacheProvider.RecuperaCache(Banco).ParametrosDeSistema = null;
                empresas = new EmpresaIntegracaoReader().ListaEmpresas();
                // With S, only permission rows count, so A has no users and B has OPERADOR.
                Assert.Empty(empresas.Single(e => e.IdEmpresa == a.Id).UsuariosAutorizados);
                Assert.Equal(new[] { "OPERADOR" }, empresas.Single(e => e.IdEmpresa == b.Id).UsuariosAutorizados.Select(u => u.Nome));
            });
        }

        [Fact]
        public void ItensDoContratoDeServicosComTotalEMediaDasParcelas()
        {
            naUnidade(r =>
            {
                var db = WorkingUnit.GetDb();
                var empresa = new EmpresaEntity { Nome = "E", Ativa = true };
                var cliente = new ClienteFornecedorEntity { Nome = "C", Ativo = true };
                db.GetTable<EmpresaEntity>().InsertOnSubmit(empresa);
                db.GetTable<ClienteFornecedorEntity>().InsertOnSubmit(cliente);
                r.SubmitChanges();
                var contrato = new ContratoDeServicosEntity { Numero = "1", IdEmpresa = empresa.Id, IdCliente = cliente.Id, DataInicio = new DateTime(2026, 1, 1) };
                db.GetTable<ContratoDeServicosEntity>().InsertOnSubmit(contrato);
                r.SubmitChanges();
                var comParcelas = new ItemDeContratoDeServicosEntity { IdContrato = contrato.Id, Descricao = "COLHEITA", Ativo = true };
                var semParcelas = new ItemDeContratoDeServicosEntity { IdContrato = contrato.Id, Descricao = "PLANTIO" };
                db.GetTable<ItemDeContratoDeServicosEntity>().InsertAllOnSubmit(new[] { comParcelas, semParcelas });
                r.SubmitChanges();
                // The instalments are inserted out of number order.
                db.GetTable<ParcelaDeItemDeContratoDeServicosEntity>().InsertAllOnSubmit(new[] {
                    new ParcelaDeItemDeContratoDeServicosEntity { IdItem = comParcelas.Id, Numero = 2, DataDeVencimento = new DateTime(2026, 3, 1), Valor = 200 },
                    new ParcelaDeItemDeContratoDeServicosEntity { IdItem = comParcelas.Id, Numero = 1, DataDeVencimento = new DateTime(2026, 2, 1), Valor = 100 } });
                r.SubmitChanges();

                var reader = new ContratoDeServicosReader();
                Assert.Null(reader.Consulta(contrato.Id + 1000));
                var lido = reader.Consulta(contrato.Id);
                var item = lido.Itens.Single(i => i.Id == comParcelas.Id);
                Assert.True(item.Ativo);
                // The total is 100 + 200 = 300, and the monthly value is their mean, 300 / 2 =
                // 150.
                Assert.Equal(300m, item.ValorTotal);
                Assert.Equal(150m, item.ValorMensal);
                // Instalments come back ordered by number.
                Assert.Equal(new[] { 1, 2 }, item.Parcelas.Select(p => p.Numero));
                var vazio = lido.Itens.Single(i => i.Id == semParcelas.Id);
                // An item with no instalments gets 0 as its monthly value and an empty list.
                Assert.Equal(0m, vazio.ValorMensal);
                Assert.Empty(vazio.Parcelas);
            });
        }

        [Fact]
        public void ItensDeEstoqueAtivosComONomeDoTipoENenhumParaTipoDesconhecido()
        {
            naUnidade(r =>
            {
                var db = WorkingUnit.GetDb();
                var unidade = new UnidadeDeMedidaEntity { Abreviatura = "L", Multiplo = 1, IsAtiva = true };
                var grupo = new GrupoDeEstoqueEntity { Nome = "COMBUSTIVEIS" };
                db.GetTable<UnidadeDeMedidaEntity>().InsertOnSubmit(unidade);
                db.GetTable<GrupoDeEstoqueEntity>().InsertOnSubmit(grupo);
                r.SubmitChanges();
                db.GetTable<ItemDeEstoqueEntity>().InsertAllOnSubmit(new[] {
                    new ItemDeEstoqueEntity { Nome = "DIESEL", Ativo = true, IdTipo = Constants.VO.TipoDeEstoqueVO.Combustivel.Id, IdUnidade = unidade.Id, IdGrupoDeEstoque = grupo.Id },
                    new ItemDeEstoqueEntity { Nome = "SEM TIPO", Ativo = true, IdTipo = 999, IdUnidade = unidade.Id, IdGrupoDeEstoque = grupo.Id },
                    new ItemDeEstoqueEntity { Nome = "INATIVO", Ativo = false, IdTipo = 1, IdUnidade = unidade.Id, IdGrupoDeEstoque = grupo.Id } });
                r.SubmitChanges();

                // Filtering on this test's group ignores stock items from other tests.
                var itens = new ItemDeEstoqueIntegracaoReader().ListaItensDeEstoqueAtivos().Where(i => i.GrupoDeEstoque.IdGrupo == grupo.Id).ToList();
                Assert.Equal(new[] { "DIESEL", "SEM TIPO" }, itens.Select(i => i.Nome).OrderBy(n => n));
                Assert.Equal("Combustível", itens.Single(i => i.Nome == "DIESEL").TipoDeEstoque.Nome);
                // The unknown type still yields a type object, but its name is null.
                Assert.Null(itens.Single(i => i.Nome == "SEM TIPO").TipoDeEstoque.Nome);
                // Either item can come first, since both share the same unit.
                Assert.Equal("L", itens[0].UnidadeDeMedida.Abreviatura);
            });
        }

        [Fact]
        public void EsquemaAplicadoDeNovoNumBancoQueJaOTemNaoFalha()
        {
            AppDataContext.CheckSchemas();
            // A second check on a database that already has the schema must not fail.
            AppDataContext.CheckSchemas();
            // The INTEGRACAO_CTASMART parameter row must be found after the repeated checks.
            naUnidade(r => Assert.NotNull(r.ParametrosDeSistema.ConsultaParametro("INTEGRACAO_CTASMART")));
        }
    }
}
