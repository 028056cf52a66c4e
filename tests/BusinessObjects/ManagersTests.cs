/*
 * Runs the save, read, list and delete rules of several managers against one database that is
 * rebuilt once per test run. The fixture deletes the database files and recreates the schema. Each
 * test then seeds the rows it needs and calls a manager through naUnidade. Every manager call runs
 * in its own working unit, so objects come back detached and are passed to the next call as a
 * client would pass them. The tests share one database and run outside any parallel collection, so
 * each test works only with rows it can find by its own names or ids.
 */
using System;
using System.IO;
using System.Linq;
using BusinessObjects.manager;
using DataAccess.Context;
using DataAccess.Entity;
using DataTransfer.DTO;
using Domain.entity;
using Xunit;

namespace Tests.BusinessObjects
{
    /// <summary>
    /// Recreates the database TESTE_MANAGERS once per run, with two field operations.
    /// </summary>
    public class BancoDeManagersFixture
    {
        /// <summary>
        /// Prefix of the database files that the constructor deletes, and the name under which
        /// every working unit in these tests opens the database.
        /// </summary>
        public const string Banco = "TESTE_MANAGERS";

        /// <summary>
        /// xUnit creates this once for the whole Managers collection. The steps must run in this
        /// order: delete the old files, check the schema, then seed the two operations the contract
        /// test looks up by name.
        /// </summary>
        public BancoDeManagersFixture()
        {
            // Makes the current directory the test assembly folder, so code that resolves paths
            // against the current directory sees the same folder as the BaseDirectory-based path
            // below.
            Environment.CurrentDirectory = AppDomain.CurrentDomain.BaseDirectory;
            string pasta = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "BancosDeTeste");
            // Deletes every file whose name starts with the database name, so CheckSchemas starts
            // from no database at all and rows left by an earlier run cannot change these results.
            if (Directory.Exists(pasta))
                foreach (string arquivo in Directory.GetFiles(pasta, Banco + "*"))
                    File.Delete(arquivo);
            // Must run after the files are gone and before any insert, since the seeding below
            // needs the tables.
            AppDataContext.CheckSchemas();

            // Seeds PLANTIO and COLHEITA so the contract test can find their generated ids by
            // name.
            BancoDeMoedasFixture.Insere(Banco,
                new OperacaoAgricolaEntity { Nome = "PLANTIO", IdUnidadeDeMedida = 1, Ativa = true },
                new OperacaoAgricolaEntity { Nome = "COLHEITA", IdUnidadeDeMedida = 1, Ativa = true });
        }
    }

    /// <summary>
    /// Every class tagged [Collection("Managers")] shares the single fixture instance. With
    /// parallelization disabled, these classes do not run alongside other collections that could
    /// touch the same process-wide working unit.
    /// </summary>
    [CollectionDefinition("Managers", DisableParallelization = true)]
    public class ManagersCollection : ICollectionFixture<BancoDeManagersFixture>
    {
    }

    /// <summary>
    /// The save and delete rules of the managers of the older screens, each call in its own unit
    /// of work as the services run them.
    /// </summary>
    [Collection("Managers")]
    public class ManagersTests
    {
        /// <summary>
        /// Opens a working unit on the test database without a session, runs the work and returns
        /// its result. The finally block closes the unit even when the work throws, so a failed
        /// assertion inside one call cannot leave a unit open for the next. Calls that return
        /// nothing are wrapped as lambdas that return 0.
        /// </summary>
        private static T naUnidade<T>(Func<T> trabalho)
        {
            try
            {
                // The unit must be opened before the manager runs, because the managers reach the
                // database through it.
                WorkingUnit.InitWithoutSession(BancoDeManagersFixture.Banco);
                return trabalho();
            }
            finally
            {
                WorkingUnit.FinalizeWork();
            }
        }

        /// <summary>
        /// Builds one contract line for crop 3 and unit 1. ValorTotal is computed here as quantity
        /// × value, so 100 × 80 gives 8000; the test checks that the manager stores the total it
        /// receives.
        /// </summary>
        private static OperacaoDeContratoDeServicoAgricola operacao(int idOperacaoAgricola, decimal quantidade, decimal valor)
        {
            return new OperacaoDeContratoDeServicoAgricola
            {
                IdOperacaoAgricola = idOperacaoAgricola,
                IdCultura = 3,
                IdUnidadeDeMedida = 1,
                Quantidade = quantidade,
                Valor = valor,
                ValorTotal = quantidade * valor
            };
        }

        [Fact]
        public void ContratoDeServicoSalvoComOperacoesQueSaoSubstituidasNaAlteracaoEExcluido()
        {
            // The lambda loads the whole operation table and keys it by name. ToDictionary throws
            // on duplicate names, so every operation name inserted anywhere in this database must
            // stay unique.
            var operacoes = BancoDeMoedasFixture.Le(BancoDeManagersFixture.Banco, db => db.GetTable<OperacaoAgricolaEntity>().ToList().ToDictionary(o => o.Nome, o => o.Id));
            var manager = new ContratoDeServicoAgricolaManager();

            var novo = new ContratoDeServicoAgricola { IdEmpresa = 1, IdFornecedor = 5, NumeroContrato = "CT-1", DataInicio = new DateTime(2026, 9, 1), DataTermino = new DateTime(2027, 3, 31), Situacao = "ABERTO" };
            novo.OperacoesDeServico.Add(operacao(operacoes["PLANTIO"], 100m, 80m));
            novo.OperacoesDeServico.Add(operacao(operacoes["COLHEITA"], 100m, 120m));
            // The contract is new, so Salva inserts it together with both lines.
            var salvo = naUnidade(() => manager.Salva(novo));

            // A positive Id shows that Salva returns the contract with its generated key filled
            // in.
            Assert.True(salvo.Id > 0);
            // The totals stay in insertion order: 100 × 80 = 8000 and 100 × 120 = 12000.
            Assert.Equal(new[] { 8000m, 12000m }, salvo.OperacoesDeServico.Select(o => o.ValorTotal));
            // Every line must carry the new contract's id, so Salva links the children to the
            // parent after the insert.
            Assert.All(salvo.OperacoesDeServico, o => Assert.Equal(salvo.Id, o.IdContratoDeServicoAgricola));

            // The edited contract arrives detached (as from a client): its operations replace the
            // stored ones.
            var lido = naUnidade(() => manager.Consulta(salvo.Id));
            // The contract read in the previous unit is edited after that unit has closed, so the
            // manager has to attach it again in the next one.
            lido.Situacao = "EM EXECUÇÃO";
            // The new list holds one line with no id. The PLANTIO line and the old COLHEITA line
            // are both gone from it.
            lido.OperacoesDeServico = new[] { operacao(operacoes["COLHEITA"], 90m, 130m) }.ToList();
            naUnidade(() => manager.Salva(lido));

            // The contract is read in a fresh unit, so the check sees what was stored and not the
            // edited object.
            var alterado = naUnidade(() => manager.Consulta(salvo.Id));
            Assert.Equal("EM EXECUÇÃO", alterado.Situacao);
            // Only one line remains, so Salva deleted the stored lines that were missing from the
            // incoming list instead of adding to them.
            var restante = Assert.Single(alterado.OperacoesDeServico);
            Assert.Equal(operacoes["COLHEITA"], restante.IdOperacaoAgricola);
            // 90 × 130 = 11700, the total of the replacement line.
            Assert.Equal(11700m, restante.ValorTotal);

            // Exclui returns nothing, so the lambda returns 0 to fit naUnidade.
            naUnidade(() => { manager.Exclui(alterado); return 0; });

            // Consulta gives null for an id that no longer exists, as the next test also checks.
            Assert.Null(naUnidade(() => manager.Consulta(salvo.Id)));
            // The line table is counted directly, so this checks that the lines went away with the
            // contract.
            Assert.Equal(0, BancoDeMoedasFixture.Le(BancoDeManagersFixture.Banco, db => db.GetTable<OperacaoDeContratoDeServicoAgricola>().Count(o => o.IdContratoDeServicoAgricola == salvo.Id)));
        }

        [Fact]
        public void ContratoInexistenteConsultadoComoNulo()
        {
            // An id that was never created gives null rather than an exception.
            Assert.Null(naUnidade(() => new ContratoDeServicoAgricolaManager().Consulta(987654)));
        }

        [Fact]
        public void VariedadeSalvaUnicaPorCulturaListadaEExcluidaSoSemHistorico()
        {
            var manager = new VariedadeManager();
            // The crop is inserted here, and its id is found by name after loading the table.
            var cultura = BancoDeMoedasFixture.Le(BancoDeManagersFixture.Banco, db =>
            {
                db.GetTable<CulturaEntity>().InsertOnSubmit(new CulturaEntity { Nome = "SOJA", Ativo = true });
                db.SubmitChanges();
                return db.GetTable<CulturaEntity>().ToList().Single(c => c.Nome == "SOJA").Id;
            });

            // Salva takes the edit DTO and returns it with IdVariedade filled in and HasErrors
            // set.
            var precoce = naUnidade(() => manager.Salva(new EditaVariedadeDTO { IdCultura = cultura, Nome = "BRS PRECOCE", IsAtiva = true, Ciclo = 110 }));
            var tardia = naUnidade(() => manager.Salva(new EditaVariedadeDTO { IdCultura = cultura, Nome = "BRS TARDIA", IsAtiva = true, Ciclo = 140 }));
            Assert.False(precoce.HasErrors);
            // The second variety gets a larger id than the first, so saves run in the order they
            // are called.
            Assert.True(precoce.IdVariedade > 0 && tardia.IdVariedade > precoce.IdVariedade);

            // A name is unique within the crop; the variety itself does not count.
            Assert.False(naUnidade(() => manager.IsUnique(new EditaVariedadeDTO { IdCultura = cultura, Nome = "BRS TARDIA" })));
            // The same name is unique when the DTO carries the id of the variety that already has
            // it, so an edit that keeps the name passes.
            Assert.True(naUnidade(() => manager.IsUnique(new EditaVariedadeDTO { IdVariedade = tardia.IdVariedade, IdCultura = cultura, Nome = "BRS TARDIA" })));
            // The check is per crop: the same name under another crop id passes.
            Assert.True(naUnidade(() => manager.IsUnique(new EditaVariedadeDTO { IdCultura = cultura + 1, Nome = "BRS TARDIA" })));

            // The DTO returned by the first save is edited and saved again, so Salva updates when
            // IdVariedade is set.
            tardia.Ciclo = 145;
            tardia.IsAtiva = false;
            naUnidade(() => manager.Salva(tardia));
            var lida = naUnidade(() => manager.Consulta(tardia.IdVariedade));
            Assert.Equal(145, lida.Ciclo);
            Assert.False(lida.IsAtiva);

            // Lista returns the crop choices and the varieties of the crop given. The expected
            // order is the alphabetical one, which here is also the order of insertion.
            var lista = naUnidade(() => manager.Lista(cultura));
            Assert.Contains(lista.Culturas, c => c.IdCultura == cultura && c.Nome == "SOJA");
            Assert.Equal(new[] { "BRS PRECOCE", "BRS TARDIA" }, lista.Variedades.Select(v => v.Nome));

            // A variety planted in a field has history: the delete is refused with the message.
            BancoDeMoedasFixture.Le(BancoDeManagersFixture.Banco, db =>
            {
                // These raw SQL inserts build a farm, a plot and a crop field that uses the early
                // variety, giving it the history that blocks its deletion.
                db.ExecuteCommand("INSERT INTO [Fazenda] ([IdEmpresa], [Nome], [IdUnidadeDeNegocio], [Ativa]) VALUES ({0}, {1}, {2}, {3})", 1, "FAZENDA BOA VISTA", 1, 1);
                int fazenda = db.ExecuteQuery<int>("SELECT [Id] FROM [Fazenda] WHERE [Nome] = {0}", "FAZENDA BOA VISTA").Single();
                db.ExecuteCommand("INSERT INTO [Talhao] ([IdAnoAgricola], [IdFazenda], [Codigo], [AreaUtil]) VALUES ({0}, {1}, {2}, {3})", 1, fazenda, "T1", 50m);
                int talhao = db.ExecuteQuery<int>("SELECT [Id] FROM [Talhao] WHERE [IdFazenda] = {0}", fazenda).Single();
                // The crop field names this test's crop and precoce.IdVariedade, and only that
                // variety gets the history.
                return db.ExecuteCommand("INSERT INTO [Lavoura] ([IdAnoAgricola], [Safra], [IdFazenda], [IdTalhao], [IdCentroDeCusto], [Area], [OrdemDePlantio], [IdCultura], [IdVariedade], [Populacao], [Pms], [CoeficienteDeAjuste], [QuantidadeUnitariaDeSementes], [QuantidadeTotalDeSementes], [Produtividade], [IdEmpresa], [Situacao], [PercentagemColhida]) " +
                    "VALUES ({0}, {1}, {2}, {3}, {4}, {5}, {6}, {7}, {8}, {9}, {10}, {11}, {12}, {13}, {14}, {15}, {16}, {17})",
                    1, "VERÃO", fazenda, talhao, 1, 50m, 1, cultura, precoce.IdVariedade, 300000, 150, 1m, 0m, 0m, 60m, 1, true, 0m);
            });

            // Given a value first because the lambda assigns the out parameter of an outer local.
            string mensagem = null;
            // Exclui reports refusal through its return value and message, not by throwing.
            Assert.False(naUnidade(() => manager.Exclui(precoce, out mensagem)));
            Assert.Contains("possui histórico", mensagem);

            // On success the message is the empty string, not null.
            Assert.True(naUnidade(() => manager.Exclui(tardia, out mensagem)));
            Assert.Equal("", mensagem);
            // Only the variety with history remains listed.
            Assert.Equal(new[] { "BRS PRECOCE" }, naUnidade(() => manager.Lista(cultura)).Variedades.Select(v => v.Nome));
        }

        [Fact]
        public void TipoDeDocumentoSalvoAlteradoListadoEExcluido()
        {
            var manager = new TipoDeDocumentoManager();
            var xml = new TipoDeDocumento { Tipo = "NOTA FISCAL XML" };
            // Salva returns nothing, so its effect is checked on the object passed in: its Id is
            // filled in.
            naUnidade(() => { manager.Salva(xml); return 0; });
            naUnidade(() => { manager.Salva(new TipoDeDocumento { Tipo = "CONTRATO" }); return 0; });
            // Checked after both saves, on the instance the manager received.
            Assert.True(xml.Id > 0);

            // The copy read in a new unit is the one edited, so Salva must update a detached
            // instance by its Id.
            var lido = naUnidade(() => manager.Consulta(xml.Id));
            lido.Tipo = "NF-E XML";
            naUnidade(() => { manager.Salva(lido); return 0; });
            // Lista orders by type, so CONTRATO comes before NF-E XML. The renamed row also shows
            // the edit kept the same record.
            Assert.Equal(new[] { "CONTRATO", "NF-E XML" }, naUnidade(() => manager.Lista()).Select(t => t.Tipo));

            // Exclui here takes an id, not the entity.
            naUnidade(() => { manager.Exclui(xml.Id); return 0; });
            Assert.Null(naUnidade(() => manager.Consulta(xml.Id)));
            // A second delete of the same id throws instead of returning a flag.
            Assert.ThrowsAny<Exception>(() => naUnidade(() => { manager.Exclui(xml.Id); return 0; }));
            // A type that is only a space is refused with an exception.
            Assert.ThrowsAny<Exception>(() => naUnidade(() => { manager.Salva(new TipoDeDocumento { Tipo = " " }); return 0; }));
        }

        [Fact]
        public void TalhoesDaFazendaNoAnoEOperacoesListadosEExcluidosSoSemUso()
        {
            // Assigned inside the lambda so the ids found there can be used after it returns.
            int fazenda = 0, plantado = 0, livre = 0, operacaoUsada = 0, operacaoLivre = 0;
            BancoDeMoedasFixture.Le(BancoDeManagersFixture.Banco, db =>
            {
                db.ExecuteCommand("INSERT INTO [Fazenda] ([IdEmpresa], [Nome], [IdUnidadeDeNegocio], [Ativa]) VALUES ({0}, {1}, {2}, {3})", 1, "FAZENDA SANTA RITA", 1, 1);
                fazenda = db.ExecuteQuery<int>("SELECT [Id] FROM [Fazenda] WHERE [Nome] = {0}", "FAZENDA SANTA RITA").Single();
                // Two plots in year 7 and one in year 8. The year-8 plot repeats code T1 so the
                // list below shows that only the requested year is returned. T2 is inserted first
                // to show that the list sorts by code.
                db.GetTable<Talhao>().InsertAllOnSubmit(new[]
                {
                    new Talhao { IdFazenda = fazenda, IdAnoAgricola = 7, Codigo = "T2", Nome = "BAIXADA", AreaUtil = 30.5m, TeorDeArgila = 35 },
                    new Talhao { IdFazenda = fazenda, IdAnoAgricola = 7, Codigo = "T1", Nome = "SEDE", AreaUtil = 42m },
                    new Talhao { IdFazenda = fazenda, IdAnoAgricola = 8, Codigo = "T1", Nome = "SEDE", AreaUtil = 42m }
                });
                // GRADAGEM is inactive and unused, PULVERIZAÇÃO is active and used, covering both
                // situation texts and both delete results.
                db.GetTable<OperacaoAgricolaEntity>().InsertAllOnSubmit(new[]
                {
                    new OperacaoAgricolaEntity { Nome = "PULVERIZAÇÃO", IdUnidadeDeMedida = 1, Ativa = true },
                    new OperacaoAgricolaEntity { Nome = "GRADAGEM", IdUnidadeDeMedida = 1, Ativa = false }
                });
                // One submit writes the plots and operations so their generated ids can be read
                // back below.
                db.SubmitChanges();
                // Only year-7 plots are kept, so the two T1 codes cannot both match the Single
                // calls.
                var talhoes = db.GetTable<Talhao>().Where(t => t.IdFazenda == fazenda && t.IdAnoAgricola == 7).ToList();
                plantado = talhoes.Single(t => t.Codigo == "T1").Id;
                livre = talhoes.Single(t => t.Codigo == "T2").Id;
                var operacoes = db.GetTable<OperacaoAgricolaEntity>().ToList();
                operacaoUsada = operacoes.Single(o => o.Nome == "PULVERIZAÇÃO").Id;
                operacaoLivre = operacoes.Single(o => o.Nome == "GRADAGEM").Id;
                // A crop field on plot T1 of year 7 gives that plot a use, so its delete must be
                // refused.
                db.ExecuteCommand("INSERT INTO [Lavoura] ([IdAnoAgricola], [Safra], [IdFazenda], [IdTalhao], [IdCentroDeCusto], [Area], [OrdemDePlantio], [IdCultura], [Populacao], [Pms], [CoeficienteDeAjuste], [QuantidadeUnitariaDeSementes], [QuantidadeTotalDeSementes], [Produtividade], [IdEmpresa], [Situacao], [PercentagemColhida]) " +
                    "VALUES ({0}, {1}, {2}, {3}, {4}, {5}, {6}, {7}, {8}, {9}, {10}, {11}, {12}, {13}, {14}, {15}, {16})",
                    7, "VERÃO", fazenda, plantado, 1, 42m, 1, 3, 300000, 150, 1m, 0m, 0m, 60m, 1, true, 0m);
                // A service contract is inserted so it can own the line that names the used
                // operation.
                db.ExecuteCommand("INSERT INTO [ContratoDeServicoAgricola] ([IdEmpresa], [IdFornecedor], [DataInicio], [DataTermino]) VALUES ({0}, {1}, {2}, {3})", 1, 9, new DateTime(2026, 1, 1), new DateTime(2026, 12, 31));
                // Takes the highest contract id as the one just inserted.
                int contrato = db.ExecuteQuery<int>("SELECT MAX([Id]) FROM [ContratoDeServicoAgricola]").Single();
                // This contract line names operacaoUsada, which is what blocks its delete.
                return db.ExecuteCommand("INSERT INTO [OperacaoDeContratoDeServicoAgricola] ([IdContratoDeServicoAgricola], [IdOperacaoAgricola], [IdCultura], [IdUnidadeDeMedida], [Quantidade], [Valor], [ValorTotal]) VALUES ({0}, {1}, {2}, {3}, {4}, {5}, {6})",
                    contrato, operacaoUsada, 3, 1, 1m, 1m, 1m);
            });

            // The plots of the farm in that year, by code.
            var talhoesDoAno = naUnidade(() => new TalhoesManager().Lista(fazenda, 7, 1)).Talhoes;
            Assert.Equal(new[] { "T1", "T2" }, talhoesDoAno.Select(t => t.Codigo));
            // Index 1 is T2 after sorting by code, the plot inserted with clay content 35.
            Assert.Equal(35, talhoesDoAno[1].TeorDeArgila);

            string mensagem;
            // The plot with a crop field is refused.
            Assert.False(naUnidade(() => new TalhoesManager().Exclui(plantado, out mensagem)));
            // The unused plot is deleted.
            Assert.True(naUnidade(() => new TalhoesManager().Exclui(livre, out mensagem)));
            // Deleting the same id again returns false instead of throwing, unlike the document
            // type manager.
            Assert.False(naUnidade(() => new TalhoesManager().Exclui(livre, out mensagem)));
            // The message for a missing plot is returned through the out parameter.
            Assert.Equal("Talhão não encontrada.", naUnidade(() => { new TalhoesManager().Exclui(livre, out var m); return m; }));

            var operacoes = naUnidade(() => OperacoesAgricolasManager.GetDTO()).Operacoes;
            Assert.Equal("Inativa", operacoes.Single(o => o.IdOperacao == operacaoLivre).DescricaoDaSituacao);
            Assert.Equal("Ativa", operacoes.Single(o => o.IdOperacao == operacaoUsada).DescricaoDaSituacao);
            // The list is compared with itself after an ordinal sort by name, so GetDTO must
            // return operations in ordinal name order.
            Assert.Equal(operacoes.Select(o => o.NomeDaOperacao).OrderBy(n => n, StringComparer.Ordinal), operacoes.Select(o => o.NomeDaOperacao));

            // An operation a service contract still names is only deactivated.
            string erro = null;
            // Delete returns false for an operation a contract line still uses, and the error ends
            // by offering deactivation.
            Assert.False(naUnidade(() => OperacoesAgricolasManager.Delete(operacoes.Single(o => o.IdOperacao == operacaoUsada), out erro)));
            Assert.EndsWith(" É possível apenas desativá-la.", erro);
            // The operation with no use is deleted.
            Assert.True(naUnidade(() => OperacoesAgricolasManager.Delete(operacoes.Single(o => o.IdOperacao == operacaoLivre), out erro)));
        }

        [Fact]
        public void OperacaoAgricolaEditadaComUnidadesEContasDeServicoESalvaComNomeUnico()
        {
            // The two units are inserted so the test can check their order in the editor.
            BancoDeMoedasFixture.Insere(BancoDeManagersFixture.Banco,
                new UnidadeDeMedidaEntity { Abreviatura = "HA", Nome = "HECTARE", Multiplo = 1m, IsAtiva = true },
                new UnidadeDeMedidaEntity { Abreviatura = "H", Nome = "HORA", Multiplo = 1m, IsAtiva = true });
            // SEMENTES has a cost type other than SERVIÇO, so it must be left out of the account
            // choices.
            BancoDeMoedasFixture.Insere(BancoDeManagersFixture.Banco,
                new ContaContabilEntity { Nome = "SERVIÇOS DE TERCEIROS", Classificacao = "3.1.1", CodigoReduzido = 311, Grau = 3, TipoDeCustoVariavel = "SERVIÇO" },
                new ContaContabilEntity { Nome = "FRETES", Classificacao = "3.1.2", CodigoReduzido = 312, Grau = 3, TipoDeCustoVariavel = "SERVIÇO" },
                new ContaContabilEntity { Nome = "SEMENTES", Classificacao = "3.1.3", CodigoReduzido = 313, Grau = 3, TipoDeCustoVariavel = "INSUMO" });

            // Id 0 gives the editor for a new operation: an empty operation and the choice lists.
            var nova = naUnidade(() => EditaOperacaoAgricolaManager.GetDTO(0));
            Assert.Equal(0, nova.Operacao.IdOperacao);
            var unidades = nova.Unidades.Select(u => u.Nome).ToList();
            // H is listed before HA, as in a sort by name.
            Assert.True(unidades.IndexOf("H") < unidades.IndexOf("HA"));
            // Only service accounts, by name, after the "Nenhuma" choice.
            Assert.Equal(new[] { "Nenhuma", "FRETES", "SERVIÇOS DE TERCEIROS" }, nova.Contas.Select(c => c.Nome));
            // The Nenhuma choice carries id 0, so an operation can be saved with no account.
            Assert.Equal(0, nova.Contas[0].IdConta);

            // The unit id is taken from the editor's own list, not from the insert.
            int hora = nova.Unidades.Single(u => u.Nome == "H").IdUnidade;
            bool sucesso = false;
            string erro = null;
            // Save reports success and the error through out parameters and returns the operation
            // with its new id.
            var salva = naUnidade(() => EditaOperacaoAgricolaManager.Save(new EditaOperacaoAgricolaDTO.OperacaoDTO { Nome = "ROÇADA", IdUnidade = hora, Ativa = true }, out sucesso, out erro));
            Assert.True(sucesso);
            Assert.True(salva.IdOperacao > 0);

            var lida = naUnidade(() => EditaOperacaoAgricolaManager.GetDTO(salva.IdOperacao)).Operacao;
            Assert.Equal("ROÇADA", lida.Nome);
            Assert.Equal(hora, lida.IdUnidade);

            // Another operation with the same name is refused; the operation itself may keep it.
            naUnidade(() => EditaOperacaoAgricolaManager.Save(new EditaOperacaoAgricolaDTO.OperacaoDTO { Nome = "ROÇADA", IdUnidade = hora, Ativa = true }, out sucesso, out erro));
            Assert.False(sucesso);
            Assert.Equal("Já existe uma operação agrícola com este nome!", erro);
            // The operation read back keeps its name while it is deactivated, so the name check
            // leaves out the operation's own id.
            lida.Ativa = false;
            naUnidade(() => EditaOperacaoAgricolaManager.Save(lida, out sucesso, out erro));
            Assert.True(sucesso);
            // Read in a fresh unit to show the change was stored.
            Assert.False(naUnidade(() => EditaOperacaoAgricolaManager.GetDTO(salva.IdOperacao)).Operacao.Ativa);
        }
    }
}
