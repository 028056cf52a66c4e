/*
 * Tests of stock cards (FichaDeEstoqueBO). Recalcula orders the movements by reference date,
 * values exits at the running average cost and returns events for changes of that average. It
 * refuses exits beyond the balance and movements dated before the card's start. One test saves and
 * rereads a card through three working units on TESTE_FICHAS, each wrapped in a transaction by
 * naUnidade, to check that a backdated exit revalues later lines. Another checks that card locks
 * taken through separate FichaDeEstoqueLockControl instances block each other, all or nothing.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DataAccess.Context;
using DataTransfer.DTO;
using Domain.Administracao;
using Domain.Estoques;
using Domain.Evento;
using Xunit;

namespace Tests.Fichas
{
    /// <summary>
    /// Recreates the database TESTE_FICHAS once per run.
    /// </summary>
    public class BancoDeFichasFixture
    {
        public BancoDeFichasFixture()
        {
            // Makes relative paths resolve against the folder of the test binaries.
            Environment.CurrentDirectory = AppDomain.CurrentDomain.BaseDirectory;
            string pasta = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "BancosDeTeste");
            // Only this database's files are removed, and only if the folder exists.
            if (Directory.Exists(pasta))
                foreach (string arquivo in Directory.GetFiles(pasta, "TESTE_FICHAS*"))
                    File.Delete(arquivo);
            // Recreates the database after its files were deleted.
            AppDataContext.CheckSchemas();
        }
    }

    /// <summary>
    /// Runs alone and shares one fixture instance across the collection.
    /// </summary>
    [CollectionDefinition("Fichas", DisableParallelization = true)]
    public class FichasCollection : ICollectionFixture<BancoDeFichasFixture>
    {
    }

    [Collection("Fichas")]
    public class FichasDeEstoqueTests
    {
        /// <summary>
        /// Has to match the TESTE_FICHAS file prefix the fixture deletes.
        /// </summary>
        private const string Banco = "TESTE_FICHAS";

        private static void naUnidade(Action<Repositorio> trabalho)
        {
            var administrador = new UsuarioBO { Id = 1, Nome = "ADMINISTRADOR", IdPerfil = 1 };
            var sessao = SessionController.CreateSession(Banco, administrador, new CredenciaisDeUsuario { NomeDoComputadorCliente = "TESTE" });
            try
            {
                WorkingUnit.Init(sessao.SessionId);
                // The work runs in a transaction that is committed only when it returns without
                // throwing.
                WorkingUnit.StartTransaction();
                trabalho(new Repositorio());
                WorkingUnit.CommitTransaction();
            }
            finally
            {
                WorkingUnit.FinalizeWork();
            }
        }

        /// <summary>
        /// Builds a movement on the given day of a fixed month with volumes equal to the quantity;
        /// exits default to value 0 and are valued by Recalcula.
        /// </summary>
        private static FichaDeEstoqueBO.Item movimento(string natureza, int dia, decimal quantidade, decimal valor = 0M)
        {
            return new FichaDeEstoqueBO.Item
            {
                DataEHora = DateTime.Now,
                DataReferencia = new DateTime(2026, 5, dia),
                Historico = natureza + " DE TESTE",
                IdUnidadeDeMedida = 1,
                IdUnidadeDeVolume = 1,
                IdUsuario = 1,
                Multiplo = 1,
                Natureza = natureza,
                NumeroDeVolumes = quantidade,
                Origem = "Teste",
                QuantidadeMovimento = quantidade,
                ValorMovimento = valor
            };
        }

        [Fact]
        public void EntradasFormamOCustoMedioESaidasSaemPeloCustoMedio()
        {
            // Opening balance 10 worth 100, an average of 10.
            var ficha = new FichaDeEstoqueBO { IdLocalDeArmazenagem = 1, IdItemDeEstoque = 1, DataInicial = new DateTime(2026, 5, 1), QuantidadeInicial = 10, ValorInicial = 100 };
            var entrada = movimento("ENTRADA", 2, 10, 300);
            var saida = movimento("SAIDA", 3, 4);
            var saidaFinal = movimento("SAIDA", 4, 16);
            // Added out of date order, so Recalcula has to sort by reference date before valuing.
            ficha.Itens.AddRange(new[] { saidaFinal, saida, entrada });

            var eventos = ficha.Recalcula();

            // 10 at 10 plus 10 for 300: 20 units worth 400, average 20.
            Assert.Equal(20m, entrada.CustoMedio);
            // 4 out at the average of 20 is 80, leaving 16 worth 320.
            Assert.Equal(80m, saida.ValorMovimento);
            Assert.Equal(20m, saida.CustoMedio);
            // The exit that empties the card takes the remaining value.
            Assert.Equal(320m, saidaFinal.ValorMovimento);
            var evento = Assert.Single(eventos);
            // One event, for the average rising from 10 to 20 on the entry's day.
            Assert.Equal(EventoBO.AlteracaoDeCustoMedio, evento.Tipo);
            Assert.Equal(10m, evento.CustoMedioAnterior);
            Assert.Equal(0m, evento.Quantidade);
            Assert.Equal(new DateTime(2026, 5, 2), evento.DataReferencia);

            // 1 unit on hand and 2 going out.
            var excesso = new FichaDeEstoqueBO { IdLocalDeArmazenagem = 1, IdItemDeEstoque = 1, QuantidadeInicial = 1, ValorInicial = 5 };
            excesso.Itens.Add(movimento("SAIDA", 5, 2));
            Assert.Contains("Saldo insuficiente", Assert.Throws<Exception>(() => excesso.Recalcula()).Message);

            // A movement dated before the card's start cannot be valued.
            var retroativo = new FichaDeEstoqueBO { IdLocalDeArmazenagem = 1, IdItemDeEstoque = 1, DataInicial = new DateTime(2026, 5, 6), QuantidadeInicial = 1, ValorInicial = 5 };
            // Day 5 falls before the card's start on day 6.
            retroativo.Itens.Add(movimento("SAIDA", 5, 1));
            Assert.Contains("anterior ao início", Assert.Throws<Exception>(() => retroativo.Recalcula()).Message);
        }

        [Fact]
        public void SaidaRetroativaRecalculaAsEntradasSeguintesEGeraEvento()
        {
            // Card key for location 7 and item 70, with no lot.
            var chave = new FichaDeEstoqueBO.Chave { IdLocalDeArmazenagem = 7, IdItemDeEstoque = 70 };
            FichaDeEstoqueBO.Item saidaDoDia3 = null;
            naUnidade(repositorio =>
            {
                // A key with no movements still yields one card, with no lines.
                var ficha = repositorio.FichasDeEstoque.ListaFichas(new List<FichaDeEstoqueBO.Chave> { chave }, new DateTime(2026, 5, 1)).Single();
                Assert.Empty(ficha.Itens);
                // Entries of 10 for 20 on day 1 (average 2) and 10 for 40 on day 5 (20 worth 60,
                // average 3), then 5 out on day 8 at 3.
                ficha.Itens.Add(movimento("ENTRADA", 1, 10, 20));
                ficha.Itens.Add(movimento("ENTRADA", 5, 10, 40));
                saidaDoDia3 = movimento("SAIDA", 8, 5);
                ficha.Itens.Add(saidaDoDia3);
                // Only the rise to 3 produces an event.
                Assert.Equal(EventoBO.AlteracaoDeCustoMedio, Assert.Single(ficha.Recalcula()).Tipo);
                repositorio.FichasDeEstoque.SalvaFicha(ficha);
                repositorio.SubmitChanges();
            });
            // The save assigned the exit's Id, which the last unit uses to find it again.
            Assert.True(saidaDoDia3.Id > 0);
            // 5 × 3 = 15.
            Assert.Equal(15m, saidaDoDia3.ValorMovimento);

            List<EventoBO> eventos = null;
            naUnidade(repositorio =>
            {
                // Read from day 2: the first entry becomes the opening balance (10 at 2).
                var ficha = repositorio.FichasDeEstoque.ConsultaFicha(7, 70, null, new DateTime(2026, 5, 2));
                repositorio.Associa(new[] { ficha });
                Assert.Equal(10m, ficha.QuantidadeInicial);
                // Only the day 5 entry and the day 8 exit remain as lines.
                Assert.Equal(2, ficha.Itens.Count);
                // Unchanged data recalculates to the same values, so no event comes back.
                Assert.Empty(ficha.Recalcula());

                // 5 leave on day 3 at 2: the entry of day 5 now averages (10 + 40) / 15.
                ficha.Itens.Add(movimento("SAIDA", 3, 5));
                // Events come back from Recalcula and are saved after the card, in their own
                // submit.
                eventos = ficha.Recalcula();
                repositorio.FichasDeEstoque.SalvaFicha(ficha);
                repositorio.SubmitChanges();
                repositorio.Eventos.SalvaEventos(eventos);
                repositorio.SubmitChanges();
            });
            var evento = Assert.Single(eventos);
            Assert.True(evento.Id > 0);
            Assert.Equal(EventoBO.AlteracaoDeCustoMedio, evento.Tipo);
            // The event is dated on the backdated exit's day, with the average going from 3 to 50
            // / 15 = 3.3333.
            Assert.Equal(new DateTime(2026, 5, 3), evento.DataReferencia);
            Assert.Equal(3m, evento.CustoMedioAnterior);
            Assert.Equal(3.3333m, evento.CustoMedio);

            naUnidade(repositorio =>
            {
                // A third unit reads everything from day 1 to check what was saved.
                var ficha = repositorio.FichasDeEstoque.ListaFichas(7, new List<int> { 70 }, new DateTime(2026, 5, 1)).Single();
                // Averages per line in date order: day 1 entry, day 3 exit, day 5 entry, day 8
                // exit.
                Assert.Equal(new[] { 2m, 2m, 3.3333m, 3.3333m }, ficha.Itens.Select(i => i.CustoMedio).ToArray());
                // The day 8 exit is revalued to 5 × 3.3333 = 16.6665, stored rounded to 16.67.
                Assert.Equal(16.67m, ficha.Itens.Single(i => i.Id == saidaDoDia3.Id).ValorMovimento);
                Assert.Equal(3.3333m, ficha.UltimoCustoMedioDiferenteDeZero);
            });
        }

        [Fact]
        public void FichaBloqueadaRecusaOutroBloqueioAteSerLiberada()
        {
            // Two holders: a lock taken by one blocks the other, so the lock state is shared
            // between instances.
            var primeiro = new FichaDeEstoqueLockControl();
            var segundo = new FichaDeEstoqueLockControl();
            var chaves = new List<FichaDeEstoqueBO.Chave>
            {
                new FichaDeEstoqueBO.Chave { IdLocalDeArmazenagem = 3, IdItemDeEstoque = 30 },
                new FichaDeEstoqueBO.Chave { IdLocalDeArmazenagem = 3, IdItemDeEstoque = 31, IdLote = 5 }
            };

            Assert.True(primeiro.BloqueiaFichas(chaves));
            // Item 30 is held by the first holder, so the whole request fails.
            Assert.False(segundo.BloqueiaFichas(3, new List<int> { 29, 30 }));
            // The refused call took nothing: item 29 is still free.
            Assert.True(segundo.BloqueiaFicha(3, 29, null));
            // Only the holder releases its cards.
            segundo.DesbloqueiaFichas(chaves);
            // Item 31 with lot 5 is still held by the first holder.
            Assert.False(segundo.BloqueiaFicha(3, 31, 5));

            primeiro.DesbloqueiaFichas(chaves);
            // Once the first holder releases, 30 can be taken.
            Assert.True(segundo.BloqueiaFichas(3, new List<int> { 30 }));
            // Releases 29 and 30 so nothing stays locked after the test.
            segundo.DesbloqueiaFichas(3, new List<int> { 29, 30 });
        }
    }
}
