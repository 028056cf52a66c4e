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
        public const string Banco = "TESTE_MANAGERS";

        public BancoDeManagersFixture()
        {
            Environment.CurrentDirectory = AppDomain.CurrentDomain.BaseDirectory;
            string pasta = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "BancosDeTeste");
            if (Directory.Exists(pasta))
                foreach (string arquivo in Directory.GetFiles(pasta, Banco + "*"))
                    File.Delete(arquivo);
            AppDataContext.CheckSchemas();

            BancoDeMoedasFixture.Insere(Banco,
                new OperacaoAgricolaEntity { Nome = "PLANTIO", IdUnidadeDeMedida = 1, Ativa = true },
                new OperacaoAgricolaEntity { Nome = "COLHEITA", IdUnidadeDeMedida = 1, Ativa = true });
        }
    }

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
        private static T naUnidade<T>(Func<T> trabalho)
        {
            try
            {
                WorkingUnit.InitWithoutSession(BancoDeManagersFixture.Banco);
                return trabalho();
            }
            finally
            {
                WorkingUnit.FinalizeWork();
            }
        }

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
            var operacoes = BancoDeMoedasFixture.Le(BancoDeManagersFixture.Banco, db => db.GetTable<OperacaoAgricolaEntity>().ToList().ToDictionary(o => o.Nome, o => o.Id));
            var manager = new ContratoDeServicoAgricolaManager();

            var novo = new ContratoDeServicoAgricola { IdEmpresa = 1, IdFornecedor = 5, NumeroContrato = "CT-1", DataInicio = new DateTime(2026, 9, 1), DataTermino = new DateTime(2027, 3, 31), Situacao = "ABERTO" };
            novo.OperacoesDeServico.Add(operacao(operacoes["PLANTIO"], 100m, 80m));
            novo.OperacoesDeServico.Add(operacao(operacoes["COLHEITA"], 100m, 120m));
            var salvo = naUnidade(() => manager.Salva(novo));

            Assert.True(salvo.Id > 0);
            Assert.Equal(new[] { 8000m, 12000m }, salvo.OperacoesDeServico.Select(o => o.ValorTotal));
            Assert.All(salvo.OperacoesDeServico, o => Assert.Equal(salvo.Id, o.IdContratoDeServicoAgricola));

            // The edited contract arrives detached (as from a client): its operations replace the
            // stored ones.
            var lido = naUnidade(() => manager.Consulta(salvo.Id));
            lido.Situacao = "EM EXECUÇÃO";
            lido.OperacoesDeServico = new[] { operacao(operacoes["COLHEITA"], 90m, 130m) }.ToList();
            naUnidade(() => manager.Salva(lido));

            var alterado = naUnidade(() => manager.Consulta(salvo.Id));
            Assert.Equal("EM EXECUÇÃO", alterado.Situacao);
            var restante = Assert.Single(alterado.OperacoesDeServico);
            Assert.Equal(operacoes["COLHEITA"], restante.IdOperacaoAgricola);
            Assert.Equal(11700m, restante.ValorTotal);

            naUnidade(() => { manager.Exclui(alterado); return 0; });

            Assert.Null(naUnidade(() => manager.Consulta(salvo.Id)));
            Assert.Equal(0, BancoDeMoedasFixture.Le(BancoDeManagersFixture.Banco, db => db.GetTable<OperacaoDeContratoDeServicoAgricola>().Count(o => o.IdContratoDeServicoAgricola == salvo.Id)));
        }

        [Fact]
        public void ContratoInexistenteConsultadoComoNulo()
        {
            Assert.Null(naUnidade(() => new ContratoDeServicoAgricolaManager().Consulta(987654)));
        }

        [Fact]
        public void VariedadeSalvaUnicaPorCulturaListadaEExcluidaSoSemHistorico()
        {
            var manager = new VariedadeManager();
            var cultura = BancoDeMoedasFixture.Le(BancoDeManagersFixture.Banco, db =>
            {
                db.GetTable<CulturaEntity>().InsertOnSubmit(new CulturaEntity { Nome = "SOJA", Ativo = true });
                db.SubmitChanges();
                return db.GetTable<CulturaEntity>().ToList().Single(c => c.Nome == "SOJA").Id;
            });

            var precoce = naUnidade(() => manager.Salva(new EditaVariedadeDTO { IdCultura = cultura, Nome = "BRS PRECOCE", IsAtiva = true, Ciclo = 110 }));
            var tardia = naUnidade(() => manager.Salva(new EditaVariedadeDTO { IdCultura = cultura, Nome = "BRS TARDIA", IsAtiva = true, Ciclo = 140 }));
            Assert.False(precoce.HasErrors);
            Assert.True(precoce.IdVariedade > 0 && tardia.IdVariedade > precoce.IdVariedade);

            // A name is unique within the crop; the variety itself does not count.
            Assert.False(naUnidade(() => manager.IsUnique(new EditaVariedadeDTO { IdCultura = cultura, Nome = "BRS TARDIA" })));
            Assert.True(naUnidade(() => manager.IsUnique(new EditaVariedadeDTO { IdVariedade = tardia.IdVariedade, IdCultura = cultura, Nome = "BRS TARDIA" })));
            Assert.True(naUnidade(() => manager.IsUnique(new EditaVariedadeDTO { IdCultura = cultura + 1, Nome = "BRS TARDIA" })));

            tardia.Ciclo = 145;
            tardia.IsAtiva = false;
            naUnidade(() => manager.Salva(tardia));
            var lida = naUnidade(() => manager.Consulta(tardia.IdVariedade));
            Assert.Equal(145, lida.Ciclo);
            Assert.False(lida.IsAtiva);

            var lista = naUnidade(() => manager.Lista(cultura));
            Assert.Contains(lista.Culturas, c => c.IdCultura == cultura && c.Nome == "SOJA");
            Assert.Equal(new[] { "BRS PRECOCE", "BRS TARDIA" }, lista.Variedades.Select(v => v.Nome));

            // A variety planted in a field has history: the delete is refused with the message.
            BancoDeMoedasFixture.Le(BancoDeManagersFixture.Banco, db =>
            {
                db.ExecuteCommand("INSERT INTO [Fazenda] ([IdEmpresa], [Nome], [IdUnidadeDeNegocio], [Ativa]) VALUES ({0}, {1}, {2}, {3})", 1, "FAZENDA BOA VISTA", 1, 1);
                int fazenda = db.ExecuteQuery<int>("SELECT [Id] FROM [Fazenda] WHERE [Nome] = {0}", "FAZENDA BOA VISTA").Single();
                db.ExecuteCommand("INSERT INTO [Talhao] ([IdAnoAgricola], [IdFazenda], [Codigo], [AreaUtil]) VALUES ({0}, {1}, {2}, {3})", 1, fazenda, "T1", 50m);
                int talhao = db.ExecuteQuery<int>("SELECT [Id] FROM [Talhao] WHERE [IdFazenda] = {0}", fazenda).Single();
                return db.ExecuteCommand("INSERT INTO [Lavoura] ([IdAnoAgricola], [Safra], [IdFazenda], [IdTalhao], [IdCentroDeCusto], [Area], [OrdemDePlantio], [IdCultura], [IdVariedade], [Populacao], [Pms], [CoeficienteDeAjuste], [QuantidadeUnitariaDeSementes], [QuantidadeTotalDeSementes], [Produtividade], [IdEmpresa], [Situacao], [PercentagemColhida]) " +
                    "VALUES ({0}, {1}, {2}, {3}, {4}, {5}, {6}, {7}, {8}, {9}, {10}, {11}, {12}, {13}, {14}, {15}, {16}, {17})",
                    1, "VERÃO", fazenda, talhao, 1, 50m, 1, cultura, precoce.IdVariedade, 300000, 150, 1m, 0m, 0m, 60m, 1, true, 0m);
            });

            string mensagem = null;
            Assert.False(naUnidade(() => manager.Exclui(precoce, out mensagem)));
            Assert.Contains("possui histórico", mensagem);

            Assert.True(naUnidade(() => manager.Exclui(tardia, out mensagem)));
            Assert.Equal("", mensagem);
            Assert.Equal(new[] { "BRS PRECOCE" }, naUnidade(() => manager.Lista(cultura)).Variedades.Select(v => v.Nome));
        }
    }
}
