/*
 * Builds a shared TESTE_FROTA_API database: accounts, agricultural years, fuel, a cost centre, two
 * vehicles and an administrator session. It then drives FrotaAPIService with JSON bodies the way
 * the REST host does. The fixture seeds the data once for the whole class and exposes the
 * generated ids. Each test creates its own tank through Tanque, so stock balances do not leak
 * between tests. The helpers read back the stock movements, accounting entries, advances and audit
 * rows that each service call should have written.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using DataAccess.Context;
using DataAccess.Entity;
using DataTransfer.DTO;
using Domain.Administracao;
using Domain.entity;
using Newtonsoft.Json;
using VeldeVik.services;
using Xunit;

namespace Tests.Frota
{
    /// <summary>
    /// A fresh TESTE_FROTA_API: the agricultural years 2025/2026 and 2026/2027, the fuel accounts
    /// (stock 1150, consumption 5101, supplier advances 1190, named by the parameters
    /// CONTA_CONTABIL_ADIANTAMENTOS_A_FORNECEDORES and CONTA_CONTABIL_CONSUMO_DE_COMBUSTIVEIS), the
    /// fuel DIESEL S10, a cost centre, an own tractor (fleet code T01) and a third party's truck
    /// (C77, owned by a supplier), and the administrator's session. Each test makes its own tank.
    /// </summary>
    public class BancoDeFrotaAPIFixture
    {
        /// <summary>
        /// All fixture helpers and the session work on this database.
        /// </summary>
        public const string Banco = "TESTE_FROTA_API";
        public readonly string Sessao;
        /// <summary>
        /// Ids generated while seeding, copied out so tests can build requests and expected
        /// entries.
        /// </summary>
        public int Estoque, Consumo, Adiantamentos, Diesel, CentroDeCusto, Trator, Caminhao, Fornecedor;

        public BancoDeFrotaAPIFixture()
        {
            // Stale TESTE_FROTA_API files are removed before CheckSchemas, so no seeding from an
            // earlier run is left behind.
            Environment.CurrentDirectory = AppDomain.CurrentDomain.BaseDirectory;
            string pasta = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "BancosDeTeste");
            if (Directory.Exists(pasta))
                foreach (string arquivo in Directory.GetFiles(pasta, Banco + "*"))
                    File.Delete(arquivo);
            AppDataContext.CheckSchemas();
            NoBanco(db =>
            {
                var estoque = new ContaContabilEntity { Nome = "ESTOQUE DE COMBUSTÍVEIS", CodigoReduzido = 1150, Grau = 5 };
                var consumo = new ContaContabilEntity { Nome = "CONSUMO DE COMBUSTÍVEIS", CodigoReduzido = 5101, Grau = 5 };
                var adiantamentos = new ContaContabilEntity { Nome = "ADIANTAMENTOS A FORNECEDORES", CodigoReduzido = 1190, Grau = 5 };
                var fornecedor = new ClienteFornecedorEntity { Nome = "TRANSPORTES NORTE", Cnpj = "11222333000144", Ativo = true };
                var centro = new CentroDeCustoEntity { Nome = "FROTA", Ativo = true, IdUnidade = 3 };
                // The parameters name the advances and consumption accounts by their short codes
                // (1190 and 5101), not by ids.
                grava(db, new AnoAgricolaEntity { AnoFormatado = "2025/2026", DataInicial = new DateTime(2025, 7, 1), DataFinal = new DateTime(2026, 6, 30) },
                      new AnoAgricolaEntity { AnoFormatado = "2026/2027", DataInicial = new DateTime(2026, 7, 1), DataFinal = new DateTime(2027, 6, 30) },
                      estoque, consumo, adiantamentos, fornecedor, centro,
                      new ParametroDeSistemaEntity { Nome = "CONTA_CONTABIL_ADIANTAMENTOS_A_FORNECEDORES", Valor = "1190" },
                      new ParametroDeSistemaEntity { Nome = "CONTA_CONTABIL_CONSUMO_DE_COMBUSTIVEIS", Valor = "5101" });
                // Clears the cached parameters of this database, so the next read loads the two
                // parameters just inserted.
                DataAccess.Cache.CacheProvider.RecuperaCache(Banco).ParametrosDeSistema = null;
                // The group needs the stock account's id, and the items need the group's id. That
                // is why these rows are saved in separate batches, after the rows they point to.
                var grupo = new GrupoDeEstoqueEntity { Nome = "COMBUSTÍVEIS", IdContaContabil = estoque.Id };
                grava(db, grupo);
                var diesel = new ItemDeEstoqueEntity { Nome = "DIESEL S10", Ativo = true, IdTipo = 1, IdUnidade = 1, IdGrupoDeEstoque = grupo.Id };
                var trator = new ItemDeImobilizadoEntity { Descricao = "TRATOR 01", CodigoDeFrota = "T01", IdEmpresa = 1, IdCentroDeCusto = centro.Id, Ativo = true };
                // An owner set on the truck is what makes it a third party's vehicle; the tractor
                // has none and carries the cost centre instead.
                var caminhao = new ItemDeImobilizadoEntity { Descricao = "CAMINHÃO DE TERCEIRO", CodigoDeFrota = "C77", IdEmpresa = 1, IdProprietario = fornecedor.Id, Ativo = true };
                grava(db, diesel, trator, caminhao);
                Estoque = estoque.Id; Consumo = consumo.Id; Adiantamentos = adiantamentos.Id; Fornecedor = fornecedor.Id;
                CentroDeCusto = centro.Id; Diesel = diesel.Id; Trator = trator.Id; Caminhao = caminhao.Id;
                return 0;
            });

            // The administrator the schema seeds in a fresh database.
            var administrador = new UsuarioBO { Id = 1, Nome = "ADMINISTRADOR", IdPerfil = 1 };
            // Every service call in the tests passes this session id.
            Sessao = SessionController.CreateSession(Banco, administrador, new CredenciaisDeUsuario { NomeDoComputadorCliente = "TESTE" }).SessionId;
        }

        /// <summary>
        /// Queues rows of any entity type in the table for that type and writes them with one
        /// SubmitChanges, after which their generated ids can be read.
        /// </summary>
        private static void grava(System.Data.Linq.DataContext db, params BasicEntity[] linhas)
        {
            foreach (var linha in linhas)
                db.GetTable(linha.GetType()).InsertOnSubmit(linha);
            db.SubmitChanges();
        }

        /// <summary>
        /// Unlike the agenda tests' helper, it starts no transaction of its own; it only opens and
        /// always finalizes a sessionless unit on this database.
        /// </summary>
        public static T NoBanco<T>(Func<System.Data.Linq.DataContext, T> trabalho)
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
        /// A tank of the given name holding litros of diesel worth valor since 01/07 of the year.
        /// </summary>
        public int Tanque(string nome, decimal litros, decimal valor, int ano = 2025, bool armazenaCombustivel = true)
        {
            // Saves the tank first, because the opening stock entry needs its id.
            return NoBanco(db =>
            {
                var tanque = new LocalDeArmazenagemEntity { Nome = nome, Ativo = true, IdEmpresa = 1, ArmazenaCombustivel = armazenaCombustivel };
                grava(db, tanque);
                // Opening stock on the first day of the agricultural year that starts in ano, for
                // example 1000 litres worth 5000 gives an average cost of 5. Zero litres gets a
                // cost of 0 instead of a division by zero.
                grava(db, new MovimentoDeEstoque
                {
                    IdItem = Diesel, IdLocal = tanque.Id, IdUsuario = 1, DataReferencia = new DateTime(ano, 7, 1), DataEHora = DateTime.Now, Natureza = "ENTRADA",
                    Quantidade = litros, Valor = valor, CustoMedio = litros == 0 ? 0 : valor / litros, Origem = "Ajuste", IdUnidadeDeMedida = 1, Multiplo = 1,
                    NumeroDeVolumes = litros, IdUnidadeDeVolume = 1
                });
                return tanque.Id;
            });
        }

        /// <summary>
        /// Ordered by Id, so the first row is the tank's opening entry and Last is its newest
        /// movement.
        /// </summary>
        public List<MovimentoDeEstoque> Movimentos(int idTanque) => NoBanco(db => db.GetTable<MovimentoDeEstoque>().Where(m => m.IdLocal == idTanque).OrderBy(m => m.Id).ToList());

        /// <summary>
        /// The entries of the origin, each with its partidas as (account, debit, credit).
        /// </summary>
        public List<(LancamentoContabilEntity Lancamento, List<(int Conta, decimal? Debito, decimal? Credito, int? CentroDeCusto, int? Fornecedor)> Partidas)> Lancamentos(string origem, int idOrigem)
        {
            // ToList ends the entry query, so building the tuples and the per-entry partida query
            // run on the client. The partidas keep Id order, which the tests compare position by
            // position.
            return NoBanco(db => db.GetTable<LancamentoContabilEntity>().Where(l => l.Origem == origem && l.IdOrigem == idOrigem).ToList()
                .Select(l => (l, db.GetTable<PartidaContabil>().Where(p => p.IdLancamento == l.Id).OrderBy(p => p.Id).ToList()
                                   .Select(p => (p.IdContaContabil, p.ValorDebito, p.ValorCredito, p.IdCentroDeCusto, p.IdClienteFornecedor)).ToList()))
                .ToList());
        }
    }

    /// <summary>
    /// FrotaAPIService called as the REST host calls it: fill-ups and the maintenance agenda
    /// on TESTE_FROTA_API. The syncs are in SincronizacoesDeCombustivelTests.
    /// </summary>
    public class FrotaAPIServiceTests : IClassFixture<BancoDeFrotaAPIFixture>
    {
        private readonly BancoDeFrotaAPIFixture banco;
        /// <summary>
        /// xUnit makes a new test-class instance per test, so each test gets its own service
        /// object, while the fixture is shared.
        /// </summary>
        private readonly FrotaAPIService servico = new FrotaAPIService();

        public FrotaAPIServiceTests(BancoDeFrotaAPIFixture banco)
        {
            this.banco = banco;
        }

        /// <summary>
        /// Serializes any value to a UTF-8 JSON stream, the form of body the service methods read.
        /// </summary>
        internal static Stream corpo(object conteudo) => new MemoryStream(Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(conteudo)));

        /// <summary>
        /// Fails with the service's own message when the call did not succeed, then deserializes
        /// Dados into T.
        /// </summary>
        internal static T dados<T>(ApiResponseDTO resposta)
        {
            Assert.True(resposta.IsSucesso, resposta.Mensagem);
            return JsonConvert.DeserializeObject<T>(resposta.Dados);
        }

        internal static string erro(ApiResponseDTO resposta)
        {
            Assert.False(resposta.IsSucesso);
            return resposta.Mensagem;
        }

        /// <summary>
        /// Without a date, the fill-up falls inside the 2025/2026 year the fixture seeds. The cost
        /// centre is always filled in.
        /// </summary>
        private AbastecimentoDeCombustivelDTO abastecimento(int tanque, int veiculo, decimal litros, int conta, DateTime? data = null) => new AbastecimentoDeCombustivelDTO
        {
            DataReferencia = data ?? new DateTime(2025, 8, 10, 9, 30, 0), IdLocalDeArmazenagem = tanque, IdItemDeEstoque = banco.Diesel,
            IdItemDeImobilizado = veiculo, Quantidade = litros, IdContaDebito = conta, IdCentroDeCusto = banco.CentroDeCusto
        };

        private List<TransacaoRealizadaEntity> auditoria(string tela, int id) =>
            BancoDeFrotaAPIFixture.NoBanco(db => db.GetTable<TransacaoRealizadaEntity>().Where(t => t.Tela == tela && t.IdOrigem == id).OrderBy(t => t.Id).ToList());

        [Fact]
        public void abastecimento_baixa_o_estoque_ao_custo_medio_contabiliza_e_e_listado_alterado_e_excluido()
        {
            // 1000 litres worth 5000.00: the average cost is 5.
            var tanque = banco.Tanque("TANQUE SEDE", 1000m, 5000m);
            // 120 litres at an average cost of 5 gives a total of 600.
            var salvo = dados<AbastecimentoDeCombustivelDTO>(servico.SalvaAbastecimentoDeCombustivel(banco.Sessao, corpo(abastecimento(tanque, banco.Trator, 120m, banco.Consumo))));
            Assert.True(salvo.Id > 0);
            Assert.Equal((5m, 600m), (salvo.CustoMedio, salvo.ValorTotal));

            var saida = banco.Movimentos(tanque).Last();
            // The stock exit points back to the fill-up through Origem and IdOrigem.
            Assert.Equal(("SAIDA", "AbastecimentoDeCombustivel", salvo.Id, 120m, 600m), (saida.Natureza, saida.Origem, saida.IdOrigem, saida.Quantidade, saida.Valor));
            var lancamento = banco.Lancamentos("MovimentoDeEstoque", saida.Id).Single();
            Assert.Equal(600m, lancamento.Lancamento.Valor);
            // Consumption is debited with the cost centre, and the stock account of the fuel's
            // group is credited.
            Assert.Equal(new[] { (banco.Consumo, (decimal?)600m, (decimal?)null, (int?)banco.CentroDeCusto, (int?)null), (banco.Estoque, null, 600m, null, null) },
                         lancamento.Partidas);
            Assert.Equal("INCLUSÃO", auditoria("ABASTECIMENTOS", salvo.Id).Single().Acao);

            var consultado = dados<AbastecimentoDeCombustivelDTO>(servico.ConsultaAbastecimentoDeCombustivel(banco.Sessao, salvo.Id.ToString()));
            Assert.Equal((tanque, banco.Trator, 120m, 600m, banco.Consumo), (consultado.IdLocalDeArmazenagem, consultado.IdItemDeImobilizado, consultado.Quantidade, consultado.ValorTotal, consultado.IdContaDebito));
            // Dates go in as day/month/year strings; the second range starts the day after the
            // fill-up, so it must leave it out.
            var lista = dados<AbastecimentosDeCombustiveisDTO>(servico.ListaAbastecimentosDeCombustiveis(banco.Sessao, "10/08/2025", "10/08/2025"));
            Assert.Contains(lista.Abastecimentos, a => a.Id == salvo.Id);
            Assert.DoesNotContain(dados<AbastecimentosDeCombustiveisDTO>(servico.ListaAbastecimentosDeCombustiveis(banco.Sessao, "11/08/2025", "31/08/2025")).Abastecimentos, a => a.Id == salvo.Id);

            // An edit replaces the stock exit and its entry instead of adding others.
            consultado.Quantidade = 200m;
            // 200 litres at the same cost of 5 gives 1000.
            var alterado = dados<AbastecimentoDeCombustivelDTO>(servico.SalvaAbastecimentoDeCombustivel(banco.Sessao, corpo(consultado)));
            Assert.Equal((salvo.Id, 1000m), (alterado.Id, alterado.ValorTotal));
            saida = banco.Movimentos(tanque).Where(m => m.Natureza == "SAIDA").Single();
            Assert.Equal((200m, 1000m), (saida.Quantidade, saida.Valor));
            Assert.Equal(1000m, banco.Lancamentos("MovimentoDeEstoque", saida.Id).Single().Lancamento.Valor);
            Assert.Equal(new[] { "INCLUSÃO", "ALTERAÇÃO" }, auditoria("ABASTECIMENTOS", salvo.Id).Select(t => t.Acao));

            Assert.True(servico.ExcluiAbastecimentoDeCombustivel(banco.Sessao, corpo(salvo.Id)).IsSucesso);
            // Only the tank's opening entry remains once the fill-up is deleted.
            Assert.Single(banco.Movimentos(tanque));
            Assert.Empty(banco.Lancamentos("MovimentoDeEstoque", saida.Id));
            // An unknown id still answers with success, but with null data.
            Assert.Null(dados<AbastecimentoDeCombustivelDTO>(servico.ConsultaAbastecimentoDeCombustivel(banco.Sessao, salvo.Id.ToString())));
            Assert.Equal("EXCLUSÃO", auditoria("ABASTECIMENTOS", salvo.Id).Last().Acao);
            // Gone with its stock exit, it can be neither deleted nor edited again.
            Assert.Equal("Movimento de estoque não encontrado!", erro(servico.ExcluiAbastecimentoDeCombustivel(banco.Sessao, corpo(salvo.Id))));
            Assert.Equal("Abastecimento não encontrado!", erro(servico.SalvaAbastecimentoDeCombustivel(banco.Sessao, corpo(consultado))));
        }

        [Fact]
        public void abastecimento_de_bem_de_terceiro_na_conta_de_adiantamentos_gera_adiantamento_ao_proprietario()
        {
            // 500 litres worth 3000 give a cost of 6, so 50 litres come to 300.
            var tanque = banco.Tanque("TANQUE DO POSTO", 500m, 3000m);
            var salvo = dados<AbastecimentoDeCombustivelDTO>(servico.SalvaAbastecimentoDeCombustivel(banco.Sessao, corpo(abastecimento(tanque, banco.Caminhao, 50m, banco.Adiantamentos))));
            Assert.Equal(300m, salvo.ValorTotal);

            // No consumption entry: the fuel is charged to the truck's owner, on an advance account
            // made for him, tied to the advances account.
            var saida = banco.Movimentos(tanque).Last();
            Assert.Empty(banco.Lancamentos("MovimentoDeEstoque", saida.Id));
            // Single works here because no other test in this class saves on the advances account,
            // so this is the only advance account made.
            var conta = BancoDeFrotaAPIFixture.NoBanco(db => db.GetTable<ContaDeAdiantamentoEntity>().Where(c => c.IdTitular == banco.Fornecedor).Single());
            Assert.Equal(("TRANSPORTES NORTE", banco.Adiantamentos, true), (conta.Nome, conta.IdContaContabil, conta.Ativa));
            var adiantamento = BancoDeFrotaAPIFixture.NoBanco(db => db.GetTable<Adiantamento>().Where(a => a.Origem == "AbastecimentoDeCombustivel" && a.IdOrigem == salvo.Id).Single());
            Assert.Equal((conta.Id, (int?)banco.Fornecedor, 300m), (adiantamento.IdContaDeAdiantamento, adiantamento.IdClienteFornecedor, adiantamento.Valor));
            // The advance entry debits the advances account against the supplier and credits
            // stock; no cost centre is set.
            Assert.Equal(new[] { (banco.Adiantamentos, (decimal?)300m, (decimal?)null, (int?)null, (int?)banco.Fornecedor), (banco.Estoque, null, 300m, null, null) },
                         banco.Lancamentos("Adiantamento", adiantamento.Id).Single().Partidas);
            Assert.Equal("INCLUSÃO", auditoria("ADIANTAMENTOS", adiantamento.Id).Single().Acao);

            // Saved again on the consumption account, the advance and its entry give way to a
            // consumption entry; the owner's account stays for the next time.
            salvo.IdContaDebito = banco.Consumo;
            dados<AbastecimentoDeCombustivelDTO>(servico.SalvaAbastecimentoDeCombustivel(banco.Sessao, corpo(salvo)));
            Assert.Empty(BancoDeFrotaAPIFixture.NoBanco(db => db.GetTable<Adiantamento>().Where(a => a.IdOrigem == salvo.Id).ToList()));
            Assert.Empty(banco.Lancamentos("Adiantamento", adiantamento.Id));
            Assert.Equal(300m, banco.Lancamentos("MovimentoDeEstoque", banco.Movimentos(tanque).Last().Id).Single().Lancamento.Valor);
            // Moving the fill-up to consumption removes the advance but keeps the owner's advance
            // account.
            Assert.Single(BancoDeFrotaAPIFixture.NoBanco(db => db.GetTable<ContaDeAdiantamentoEntity>().ToList()));

            // Deleted, a fill-up on the advances account takes its advance and that entry with it.
            var outro = dados<AbastecimentoDeCombustivelDTO>(servico.SalvaAbastecimentoDeCombustivel(banco.Sessao, corpo(abastecimento(tanque, banco.Caminhao, 10m, banco.Adiantamentos))));
            adiantamento = BancoDeFrotaAPIFixture.NoBanco(db => db.GetTable<Adiantamento>().Where(a => a.IdOrigem == outro.Id).Single());
            Assert.True(servico.ExcluiAbastecimentoDeCombustivel(banco.Sessao, corpo(outro.Id)).IsSucesso);
            Assert.Empty(BancoDeFrotaAPIFixture.NoBanco(db => db.GetTable<Adiantamento>().Where(a => a.IdOrigem == outro.Id).ToList()));
            Assert.Empty(banco.Lancamentos("Adiantamento", adiantamento.Id));
        }

        [Fact]
        public void abastecimento_sem_saldo_ou_incompleto_e_recusado_sem_gravar()
        {
            // Only 40 litres are in stock, so asking for 41 must fail the balance check.
            var tanque = banco.Tanque("TANQUE PEQUENO", 40m, 200m);
            Func<int> abastecimentos = () => BancoDeFrotaAPIFixture.NoBanco(db => db.GetTable<AbastecimentoDeCombustivelEntity>().Count());
            var antes = abastecimentos();

            Assert.StartsWith("Saldo insuficiente do item", erro(servico.SalvaAbastecimentoDeCombustivel(banco.Sessao, corpo(abastecimento(tanque, banco.Trator, 41m, banco.Consumo)))));

            var armazem = banco.Tanque("ARMAZÉM DE INSUMOS", 100m, 100m, armazenaCombustivel: false);
            // The request breaks four rules at once: the place holds no fuel, item 999 does not
            // exist, the quantity is zero, and the date lies before any seeded agricultural year.
            var incompleto = abastecimento(armazem, 999, 0m, banco.Consumo, new DateTime(2024, 1, 5));
            // All the validation messages come back in one reply, one per line, in this order.
            Assert.Equal(new[] { "O local de armazenagem ARMAZÉM DE INSUMOS não armazena combustível!", "Item do imobilizado 999 não encontrado!",
                                 "Quantidade abastecida não informada!", "Ano agrícola de 05/01/2024 não cadastrado!" },
                         erro(servico.SalvaAbastecimentoDeCombustivel(banco.Sessao, corpo(incompleto))).Split(new[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries));

            // Without a debit account the entry does not close.
            Assert.Contains("Partida sem conta contábil!", erro(servico.SalvaAbastecimentoDeCombustivel(banco.Sessao, corpo(abastecimento(tanque, banco.Trator, 10m, 0)))));

            // None of the rejected requests left a fill-up or a stock movement behind.
            Assert.Equal(antes, abastecimentos());
            Assert.Single(banco.Movimentos(tanque));
            // An unknown session surfaces as a thrown Exception, not as a failed response.
            Assert.Throws<Exception>(() => servico.SalvaAbastecimentoDeCombustivel("sessao-desconhecida", corpo(abastecimento(tanque, banco.Trator, 1m, banco.Consumo))));
        }

        [Fact]
        public void agenda_de_manutencoes_pelo_periodo_pelo_bem_e_so_as_pendentes()
        {
            var ids = BancoDeFrotaAPIFixture.NoBanco(db =>
            {
                // The rule belongs to the tractor, but the third maintenance is put on the truck
                // under the same rule, so filtering by item can be checked.
                var regra = new RegraDeManutencaoEntity { IdItemDeImobilizado = banco.Trator, Descricao = "TROCA DE ÓLEO", IntervaloEmDias = 90, DataInicial = new DateTime(2025, 1, 1), Ativa = true };
                db.GetTable<RegraDeManutencaoEntity>().InsertOnSubmit(regra);
                db.SubmitChanges();
                var manutencoes = new[]
                {
                    new ManutencaoAgendadaEntity { IdRegraDeManutencao = regra.Id, IdItemDeImobilizado = banco.Trator, Descricao = "TROCA DE ÓLEO", DataPrevista = new DateTime(2025, 4, 1), DataRealizada = new DateTime(2025, 4, 3) },
                    new ManutencaoAgendadaEntity { IdRegraDeManutencao = regra.Id, IdItemDeImobilizado = banco.Trator, Descricao = "TROCA DE ÓLEO", DataPrevista = new DateTime(2025, 7, 2) },
                    new ManutencaoAgendadaEntity { IdRegraDeManutencao = regra.Id, IdItemDeImobilizado = banco.Caminhao, Descricao = "REVISÃO", DataPrevista = new DateTime(2025, 6, 30) }
                };
                db.GetTable<ManutencaoAgendadaEntity>().InsertAllOnSubmit(manutencoes);
                db.SubmitChanges();
                return manutencoes.Select(m => m.Id).ToArray();
            });
            Func<FiltroDaAgendaDeManutencoesDTO, AgendaDeManutencoesDTO> agenda = filtro => dados<AgendaDeManutencoesDTO>(servico.ConsultaAgendaDeManutencoes(banco.Sessao, corpo(filtro)));

            var todas = agenda(new FiltroDaAgendaDeManutencoesDTO { DataInicial = new DateTime(2025, 4, 1), DataFinal = new DateTime(2025, 7, 2) }).Manutencoes;
            // Results come in order of DataPrevista, not of Id.
            Assert.Equal(new[] { ids[0], ids[2], ids[1] }, todas.Select(m => m.Id));
            // The asserts expect only the two pending maintenances, both dated in the past, to be
            // flagged late; the done one is not.
            Assert.Equal(new[] { false, true, true }, todas.Select(m => m.IsAtrasada));
            // With the tractor and pending-only filters together, the done tractor entry and the
            // truck's entry both drop out.
            Assert.Equal(new[] { ids[1] }, agenda(new FiltroDaAgendaDeManutencoesDTO { IdItemDeImobilizado = banco.Trator, IsSomentePendentes = true }).Manutencoes.Select(m => m.Id));
            // An end date one day before the last maintenance leaves that one out.
            Assert.Equal(new[] { ids[0], ids[2] }, agenda(new FiltroDaAgendaDeManutencoesDTO { DataFinal = new DateTime(2025, 7, 1) }).Manutencoes.Select(m => m.Id));
            // A body that is not valid JSON gives a failed response instead of an exception.
            Assert.False(servico.ConsultaAgendaDeManutencoes(banco.Sessao, new MemoryStream(Encoding.UTF8.GetBytes("{"))).IsSucesso);
        }
    }
}
