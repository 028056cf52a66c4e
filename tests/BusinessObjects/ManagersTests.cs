using System;
using System.IO;
using System.Linq;
using BusinessObjects.manager;
using DataAccess.Context;
using DataAccess.Entity;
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
    }
}
