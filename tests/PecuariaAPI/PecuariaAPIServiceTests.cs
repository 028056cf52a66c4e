/*
 * These tests drive PecuariaAPIService through the entry points a REST host uses. Each call takes
 * the session id plus a JSON body given as a stream, and returns an ApiResponseDTO; the helpers
 * check its success flag and then either deserialize its data or return its message. A class
 * fixture builds the TESTE_PECUARIA_API database once for the class. It seeds a company, two
 * locations and user 1's access to the company, then opens a session that every call reuses. Rows
 * the service does not create, such as suppliers, invoices, animals, weighings and stock, are
 * written directly through NoBanco. All tests share one database, so each creates lots under its
 * own numbers, and several filter results by their own ids.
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

namespace Tests.PecuariaAPI
{
    /// <summary>
    /// A fresh TESTE_PECUARIA_API database with a company, two livestock locations and a session
    /// of the administrator the schema seeds.
    /// </summary>
    public class BancoDePecuariaFixture
    {
        /// <summary>
        /// The name is used three ways: as the prefix of the files cleared from BancosDeTeste, as
        /// the database given to WorkingUnit, and as the database of the session.
        /// </summary>
        public const string Banco = "TESTE_PECUARIA_API";
        public readonly string Sessao;
        /// <summary>
        /// Each value is read from its entity after the first SubmitChanges, once the database has
        /// assigned the ids; the tests then use them as the company and location ids.
        /// </summary>
        public readonly int Empresa, Pasto, Confinamento;

        public BancoDePecuariaFixture()
        {
            // The output folder becomes the working directory, which is the same folder the
            // database files are cleared from below.
            Environment.CurrentDirectory = AppDomain.CurrentDomain.BaseDirectory;
            // Every file in the folder whose name starts with the database name is deleted before
            // the schema check runs.
            string pasta = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "BancosDeTeste");
            if (Directory.Exists(pasta))
                foreach (string arquivo in Directory.GetFiles(pasta, Banco + "*"))
                    File.Delete(arquivo);
            AppDataContext.CheckSchemas();
            try
            {
                // No session exists yet, so the unit of work is opened without one; the finally
                // block closes it even when an insert throws.
                WorkingUnit.InitWithoutSession(Banco);
                var db = WorkingUnit.GetDb();
                var empresa = new EmpresaEntity { Nome = "FAZENDA BOA VISTA", Ativa = true };
                var pasto = new LocalDePecuariaEntity { Nome = "PASTO NORTE" };
                var confinamento = new LocalDePecuariaEntity { Nome = "CONFINAMENTO" };
                db.GetTable<EmpresaEntity>().InsertOnSubmit(empresa);
                db.GetTable<LocalDePecuariaEntity>().InsertOnSubmit(pasto);
                db.GetTable<LocalDePecuariaEntity>().InsertOnSubmit(confinamento);
                // This first submit fills in the ids of the company and locations, which the
                // permission row needs; the permission row therefore takes a second submit.
                db.SubmitChanges();
                Empresa = empresa.Id; Pasto = pasto.Id; Confinamento = confinamento.Id;
                // User 1 is the administrator the session is created for below, so this row gives
                // the session access to the company.
                db.GetTable<PermissaoDeAcessoAEmpresaEntity>().InsertOnSubmit(new PermissaoDeAcessoAEmpresaEntity { IdUsuario = 1, IdEmpresa = Empresa });
                db.SubmitChanges();
            }
            finally
            {
                WorkingUnit.FinalizeWork();
            }
            var administrador = new UsuarioBO { Id = 1, Nome = "ADMINISTRADOR", IdPerfil = 1 };
            // The session is opened only after the seeding unit of work has closed. Its SessionId
            // is the first argument of every service call in the tests.
            Sessao = SessionController.CreateSession(Banco, administrador, new CredenciaisDeUsuario { NomeDoComputadorCliente = "TESTE" }).SessionId;
        }
    }

    /// <summary>
    /// PecuariaAPIService called as the REST host calls it: lots, herd movements,
    /// transfers and the animals in stock.
    /// </summary>
    public class PecuariaAPIServiceTests : IClassFixture<BancoDePecuariaFixture>
    {
        private readonly BancoDePecuariaFixture banco;
        /// <summary>
        /// xUnit builds a new test-class instance for each test, so each test gets its own service
        /// object, while the fixture and its database are shared.
        /// </summary>
        private readonly PecuariaAPIService servico = new PecuariaAPIService();

        public PecuariaAPIServiceTests(BancoDePecuariaFixture banco)
        {
            this.banco = banco;
        }

        /// <summary>
        /// The value is serialized with Json.NET into a UTF-8 memory stream, the form the service
        /// takes for request bodies. Bare values such as one id or an array of ids are sent the
        /// same way.
        /// </summary>
        private static Stream corpo(object conteudo) => new MemoryStream(Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(conteudo)));

        /// <summary>
        /// This asserts success, using the service message as the failure text, then deserializes
        /// Dados. A JSON null comes back as null, which the number lookup below relies on.
        /// </summary>
        private static T dados<T>(ApiResponseDTO resposta)
        {
            Assert.True(resposta.IsSucesso, resposta.Mensagem);
            return JsonConvert.DeserializeObject<T>(resposta.Dados);
        }

        /// <summary>
        /// This asserts failure and returns the message for exact comparison. When several
        /// validations fail they arrive in one message joined by NewLine, which callers split.
        /// </summary>
        private static string erro(ApiResponseDTO resposta)
        {
            Assert.False(resposta.IsSucesso);
            return resposta.Mensagem;
        }

        /// <summary>
        /// The DTO has no Id, so SalvaLote inserts a new lot in the given location and returns its
        /// new id.
        /// </summary>
        private int Lote(int local, string numero) =>
            dados<IdentificadorDTO>(servico.SalvaLote(banco.Sessao, corpo(new LoteDeAnimaisDTO { IdLocal = local, Numero = numero }))).Id;

        /// <summary>
        /// This builds a movement for the fixture company with movement type 1 and no Id, so saving
        /// it inserts a new row.
        /// </summary>
        private MovimentoDeRebanhoDTO Movimento(int lote, string natureza, int animais, decimal peso, DateTime data) => new MovimentoDeRebanhoDTO
        {
            Data = data, IdEmpresa = banco.Empresa, IdLote = lote, IdTipoDeMovimento = 1, Natureza = natureza, NumeroDeAnimais = animais, Peso = peso, NumeroDaGTA = "GTA-77"
        };

        /// <summary>
        /// The date is passed as a string and parsed by the service; an unparseable value fails
        /// with "Data inválida!", as the transfer test shows.
        /// </summary>
        private List<AnimaisEmEstoqueDTO> Estoque(int local, string data) =>
            dados<List<AnimaisEmEstoqueDTO>>(servico.ListaAnimaisEmEstoque(banco.Sessao, local.ToString(), "0", data));

        [Fact]
        public void lotes_salvos_consultados_pelo_numero_e_excluidos()
        {
            var id = Lote(banco.Pasto, "L-10");
            // Other tests add lots to the same location, so the listing is narrowed to this lot's
            // id; each row carries the location name.
            Assert.Equal(("L-10", "PASTO NORTE"), dados<List<LoteDeAnimaisDTO>>(servico.ListaLotesDoLocal(banco.Sessao, banco.Pasto.ToString()))
                                                  .Where(l => l.Id == id).Select(l => (l.Numero, l.NomeDoLocal)).Single());
            // The number lookup ignores surrounding spaces and case, so " l-10 " finds L-10.
            Assert.Equal(id, dados<LoteDeAnimaisDTO>(servico.ConsultaLotePorNumero(banco.Sessao, corpo(new LoteDeAnimaisDTO { IdLocal = banco.Pasto, Numero = " l-10 " }))).Id);
            // The same number in another location returns success with null data, not an error.
            Assert.Null(dados<LoteDeAnimaisDTO>(servico.ConsultaLotePorNumero(banco.Sessao, corpo(new LoteDeAnimaisDTO { IdLocal = banco.Confinamento, Numero = "L-10" }))));

            var lote = dados<LoteDeAnimaisDTO>(servico.ConsultaLote(banco.Sessao, id.ToString()));
            lote.Numero = "L-11";
            // Saving a lot that carries its Id updates it in place and returns the same id.
            Assert.Equal(id, dados<IdentificadorDTO>(servico.SalvaLote(banco.Sessao, corpo(lote))).Id);
            Assert.Equal("L-11", dados<LoteDeAnimaisDTO>(servico.ConsultaLote(banco.Sessao, id.ToString())).Numero);
            // Lot numbers are unique per location regardless of case, so "l-11" collides with the
            // renamed lot; the message shows the stored number and the location name.
            Assert.Equal("Lote L-11 - PASTO NORTE já cadastrado!", erro(servico.SalvaLote(banco.Sessao, corpo(new LoteDeAnimaisDTO { IdLocal = banco.Pasto, Numero = "l-11" }))));
            Assert.Equal("Local de pecuária 999 não encontrado!", erro(servico.SalvaLote(banco.Sessao, corpo(new LoteDeAnimaisDTO { IdLocal = 999, Numero = "X" }))));

            // The delete body is the bare id. After the delete, the lookup reports a generic
            // message, while a second delete names the id.
            Assert.True(servico.ExcluiLote(banco.Sessao, corpo(id)).IsSucesso);
            Assert.Equal("Lote não encontrado!", erro(servico.ConsultaLote(banco.Sessao, id.ToString())));
            Assert.Equal($"Lote {id} não encontrado!", erro(servico.ExcluiLote(banco.Sessao, corpo(id))));
        }

        [Fact]
        public void movimento_de_rebanho_salvo_alterado_e_excluido_sem_saldo_negativo()
        {
            var lote = Lote(banco.Pasto, "M-1");
            // The entry puts 10 animals and 3000 kg into the lot.
            var id = dados<IdentificadorDTO>(servico.SalvaMovimentoDeRebanho(banco.Sessao, corpo(Movimento(lote, "ENTRADA", 10, 3000m, new DateTime(2025, 3, 1))))).Id;
            var lido = dados<MovimentoDeRebanhoDTO>(servico.ConsultaMovimentoDeRebanho(banco.Sessao, id.ToString()));
            // Reading the movement back also fills the lot's location id and number.
            Assert.Equal((banco.Pasto, "M-1", "ENTRADA", 10, (decimal?)3000m, "GTA-77"), (lido.IdLocal, lido.NumeroDoLote, lido.Natureza, lido.NumeroDeAnimais, lido.Peso, lido.NumeroDaGTA));

            lido.NumeroDeAnimais = 12;
            // An update from 10 to 12 animals keeps the same id.
            Assert.Equal(id, dados<IdentificadorDTO>(servico.SalvaMovimentoDeRebanho(banco.Sessao, corpo(lido))).Id);
            // An exit of 5 dated the day before the entry fails, because the lot holds 0 animals
            // on that day. The message gives the date as dd/MM/yyyy.
            Assert.Equal("Saldo de animais do lote M-1 insuficiente em 28/02/2025!",
                         erro(servico.SalvaMovimentoDeRebanho(banco.Sessao, corpo(Movimento(lote, "SAIDA", 5, 1500m, new DateTime(2025, 2, 28))))));
            // An exit of all 12 animals after the entry brings the balance to exactly 0, which is
            // allowed.
            var saida = dados<IdentificadorDTO>(servico.SalvaMovimentoDeRebanho(banco.Sessao, corpo(Movimento(lote, "SAIDA", 12, 3600m, new DateTime(2025, 3, 9))))).Id;
            Assert.Equal("Lote com movimentos de rebanho. Exclusão não permitida!", erro(servico.ExcluiLote(banco.Sessao, corpo(lote))));

            // The entry cannot go while the exit stands; both together can.
            Assert.Equal("Saldo de animais do lote M-1 insuficiente em 09/03/2025!", erro(servico.ExcluiMovimentosDeRebanho(banco.Sessao, corpo(new[] { id }))));
            // Deleting both movements in one call passes the balance check, so the check weighs
            // the whole batch rather than each movement alone.
            Assert.True(servico.ExcluiMovimentosDeRebanho(banco.Sessao, corpo(new[] { id, saida })).IsSucesso);
            Assert.Equal("Movimento de rebanho não encontrado!", erro(servico.ConsultaMovimentoDeRebanho(banco.Sessao, id.ToString())));

            // Every field is invalid here: a default date, an unknown lot and company, a nature
            // other than ENTRADA or SAIDA, zero animals and a negative weight.
            var invalido = Movimento(999, "TRANSFERENCIA", 0, -1m, default(DateTime));
            invalido.IdEmpresa = 999;
            // All six validations are reported together in one message, in this order, one per
            // line.
            Assert.Equal(new[] { "Data do movimento não informada!", "Empresa não encontrada!", "Lote não encontrado!", "Natureza do movimento deve ser ENTRADA ou SAIDA!",
                                 "Número de animais deve ser maior que zero!", "Peso não pode ser negativo!" },
                         erro(servico.SalvaMovimentoDeRebanho(banco.Sessao, corpo(invalido))).Split(new[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries));
        }

        [Fact]
        public void movimentos_do_local_no_periodo_com_saldo_inicial_saldos_e_notas()
        {
            // A location of its own keeps this test's period listing free of other tests' lots.
            var local = new LocalDePecuariaEntity { Nome = "RETIRO" };
            var fornecedor = new ClienteFornecedorEntity { Nome = "PECUARISTA SILVA", Cnpj = "12345678000190", Ativo = true };
            // The location and supplier are submitted first, so their ids exist before the invoice
            // refers to fornecedor.Id.
            NoBanco(db => { db.GetTable<LocalDePecuariaEntity>().InsertOnSubmit(local); db.GetTable<ClienteFornecedorEntity>().InsertOnSubmit(fornecedor); db.SubmitChanges(); return 0; });
            NoBanco(db =>
            {
                // The invoice number and date match the purchase below, which links to it through
                // NumeroDocumento "4321".
                db.GetTable<NotaFiscalDeFornecedorEntity>().InsertOnSubmit(new NotaFiscalDeFornecedorEntity { NumeroNotaFiscal = 4321, SerieNotaFiscal = "1", DataDeEmissao = new DateTime(2025, 7, 3),
                    DataDeEntrada = new DateTime(2025, 7, 3), IdEmpresa = banco.Empresa, IdFornecedor = fornecedor.Id, IdTipoDeEntrada = 1, ValorLiquido = 52000m });
                db.SubmitChanges();
                return 0;
            });
            var lote = Lote(local.Id, "R-1");
            Func<MovimentoDeRebanhoDTO, int> salva = m => dados<IdentificadorDTO>(servico.SalvaMovimentoDeRebanho(banco.Sessao, corpo(m))).Id;
            // This entry is dated before the listed period, so it becomes the opening balance of
            // 30 animals and 9000 kg.
            salva(Movimento(lote, "ENTRADA", 30, 9000m, new DateTime(2025, 6, 20)));
            var compra = Movimento(lote, "ENTRADA", 20, 6000m, new DateTime(2025, 7, 3));
            compra.NumeroDocumento = "4321";
            var idCompra = salva(compra);
            var ganho = Movimento(lote, "SAIDA", 5, 1600m, new DateTime(2025, 7, 20));
            // The weight gain raises the lot's weight balance even though the movement is an exit.
            ganho.GanhoDePeso = 400m;
            salva(ganho);

            var lista = dados<MovimentosDeRebanhoDTO>(servico.ListaMovimentosDeRebanho(banco.Sessao, local.Id.ToString(), "0", "0", "2025-07-01", "2025-07-31")).Movimentos;
            // First comes the opening row with no id: 30 animals and 9000 kg. The purchase adds 20
            // and 6000 to reach 50 and 15000. The exit leaves 50 - 5 = 45 animals and 15000 - 1600
            // + 400 = 13800 kg.
            Assert.Equal(new[] { ((int?)null, 30, 9000m), (idCompra, 50, 15000m), (lista[2].IdMovimento, 45, 13800m) },
                         lista.Select(m => (m.IdMovimento, m.SaldoDeAnimais, m.SaldoDePeso)).ToArray());
            // The purchase row lists the supplier invoice matched by its document number, with the
            // supplier name and the net value.
            Assert.Equal(("4321", "PECUARISTA SILVA", 52000m), lista[1].NotasDeFornecedores.Select(n => (n.NumeroNotaFiscal, n.NomeDoClienteFornecedor, n.ValorLiquido)).Single());
            // A movement without a document carries null here, not an empty list.
            Assert.Null(lista[2].NotasDeFornecedores);
            Assert.Equal("Data inicial inválida!", erro(servico.ListaMovimentosDeRebanho(banco.Sessao, local.Id.ToString(), "0", "0", "julho", "2025-07-31")));
        }

        /// <summary>
        /// Each call opens its own unit of work on the fixture database, runs the query and always
        /// closes it. Callers with nothing to read back return 0. Two calls in a row let the ids
        /// from the first submit be used in the second.
        /// </summary>
        private T NoBanco<T>(Func<System.Data.Linq.DataContext, T> consulta)
        {
            try
            {
                WorkingUnit.InitWithoutSession(BancoDePecuariaFixture.Banco);
                return consulta(WorkingUnit.GetDb());
            }
            finally
            {
                WorkingUnit.FinalizeWork();
            }
        }

        /// <summary>
        /// A feed item with 1000 kg at 2.00 in a storage location of the company.
        /// </summary>
        private (int racao, int armazem) Racao(string nome)
        {
            // A new storage location and stock item are made for each call, so stock balances from
            // different tests don't mix.
            var armazem = new LocalDeArmazenagemEntity { Nome = "DEPÓSITO " + nome, Ativo = true, IdEmpresa = banco.Empresa };
            var racao = new ItemDeEstoqueEntity { Nome = "RAÇÃO " + nome, Ativo = true, IdTipo = 1, IdUnidade = 1, IdGrupoDeEstoque = 1 };
            // This submit gives the item and storage location their ids before the stock entry
            // refers to them.
            NoBanco(db => { db.GetTable<LocalDeArmazenagemEntity>().InsertOnSubmit(armazem); db.GetTable<ItemDeEstoqueEntity>().InsertOnSubmit(racao); db.SubmitChanges(); return 0; });
            NoBanco(db =>
            {
                // An entry of 1000 worth 2000 in total sets the unit cost at 2.00, so 200 consumed
                // is valued 400 and 300 is valued 600.
                db.GetTable<MovimentoDeEstoque>().InsertOnSubmit(new MovimentoDeEstoque { IdItem = racao.Id, IdLocal = armazem.Id, IdUsuario = 1, DataReferencia = new DateTime(2025, 8, 1),
                    DataEHora = DateTime.Now, Natureza = "ENTRADA", Quantidade = 1000m, Valor = 2000m, Origem = "Ajuste", IdUnidadeDeMedida = 1, Multiplo = 1, NumeroDeVolumes = 1000m, IdUnidadeDeVolume = 1 });
                db.SubmitChanges();
                return 0;
            });
            return (racao.Id, armazem.Id);
        }

        [Fact]
        public void consumo_de_racoes_salvo_com_baixa_de_estoque_alterado_e_listado()
        {
            var lote = Lote(banco.Confinamento, "C-1");
            var (racao, armazem) = Racao("C");
            var dto = new ConsumoDeRacoesDTO { Data = new DateTime(2025, 8, 5), IdEmpresa = banco.Empresa, IdLote = lote, IdItemDeEstoque = racao, IdLocalDeArmazenagem = armazem, Quantidade = 200m };
            var id = dados<IdentificadorDTO>(servico.SalvaConsumoDeRacoes(banco.Sessao, corpo(dto))).Id;
            // A function is used so that each call queries again after the saves. It reads the
            // stock movements whose origin is this consumption.
            Func<List<MovimentoDeEstoque>> baixas = () => NoBanco(db => db.GetTable<MovimentoDeEstoque>().Where(m => m.Origem == "ConsumoDeRacoes" && m.IdOrigem == id).ToList());
            // The consumption takes out exactly one stock exit: 200 x 2.00 = 400, drawn from the
            // chosen storage location.
            Assert.Equal(("SAIDA", 200m, 400m, armazem), baixas().Select(m => (m.Natureza, m.Quantidade, m.Valor, m.IdLocal)).Single());
            var lido = dados<ConsumoDeRacoesDTO>(servico.ConsultaConsumoDeRacoes(banco.Sessao, id.ToString()));
            Assert.Equal(("C-1", "CONFINAMENTO", "RAÇÃO C", "DEPÓSITO C", 400m), (lido.NumeroDoLote, lido.NomeDoLocal, lido.NomeDoItemDeEstoque, lido.NomeDoLocalDeArmazenagem, lido.Valor));

            lido.Quantidade = 300m;
            Assert.Equal(id, dados<IdentificadorDTO>(servico.SalvaConsumoDeRacoes(banco.Sessao, corpo(lido))).Id);
            // After the edit there is still a single exit, now 300 x 2.00 = 600, so the edit
            // updates the exit rather than adding one.
            Assert.Equal((300m, 600m), baixas().Select(m => (m.Quantidade, m.Valor)).Single());
            var filtro = new FiltroDeConsumosDeRacoesDTO { IdLocal = banco.Confinamento, IdLote = lote, DataInicial = new DateTime(2025, 8, 1), DataFinal = new DateTime(2025, 8, 31) };
            Assert.Equal((id, 300m, 600m), dados<List<ConsumoDeRacoesDTO>>(servico.ListaConsumosDeRacoes(banco.Sessao, corpo(filtro))).Select(c => (c.Id, c.Quantidade, c.Valor)).Single());

            dto.Quantidade = 800m;
            // dto has no Id, so this is a second consumption. Of the 1000 in stock 300 are already
            // out, which leaves 700 against the 800 asked.
            Assert.False(servico.SalvaConsumoDeRacoes(banco.Sessao, corpo(dto)).IsSucesso);
            // The listing still holds a single consumption, so the failed save left nothing
            // behind.
            Assert.Single(dados<List<ConsumoDeRacoesDTO>>(servico.ListaConsumosDeRacoes(banco.Sessao, corpo(filtro))));
            // With the lot, item and quantity missing, all three errors come back together in this
            // order.
            Assert.Equal(new[] { "Lote não encontrado!", "Ração não encontrada!", "Quantidade deve ser maior que zero!" },
                         erro(servico.SalvaConsumoDeRacoes(banco.Sessao, corpo(new ConsumoDeRacoesDTO { Data = dto.Data, IdEmpresa = banco.Empresa, IdLocalDeArmazenagem = armazem })))
                             .Split(new[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries));
            Assert.Equal("Consumo de rações não encontrado!", erro(servico.ConsultaConsumoDeRacoes(banco.Sessao, "999")));
        }

        [Fact]
        public void animal_pelo_codigo_desempenho_e_custos_de_racao_do_lote()
        {
            var lote = Lote(banco.Pasto, "A-1");
            var mimosa = new AnimalEntity { Codigo = "BR-0001", IdLote = lote, Raca = "NELORE", Sexo = "F" };
            var estrela = new AnimalEntity { Codigo = "BR-0002", IdLote = lote, Raca = "NELORE", Sexo = "F" };
            NoBanco(db => { db.GetTable<AnimalEntity>().InsertOnSubmit(mimosa); db.GetTable<AnimalEntity>().InsertOnSubmit(estrela); db.SubmitChanges(); return 0; });
            NoBanco(db =>
            {
                // Mimosa is weighed twice, 10 days apart (300 then 312 kg); Estrela is weighed
                // once.
                foreach (var (animal, data, peso) in new[] { (mimosa.Id, new DateTime(2025, 9, 1), 300m), (mimosa.Id, new DateTime(2025, 9, 11), 312m), (estrela.Id, new DateTime(2025, 9, 5), 280m) })
                    db.GetTable<PesagemDeAnimalEntity>().InsertOnSubmit(new PesagemDeAnimalEntity { IdAnimal = animal, Data = data, Peso = peso });
                db.SubmitChanges();
                return 0;
            });
            // The code lookup ignores spaces and case, and reports the latest weighing.
            var animal = dados<AnimalDTO>(servico.ConsultaAnimalPeloCodigo(banco.Sessao, " br-0001 "));
            Assert.Equal((mimosa.Id, "A-1", "PASTO NORTE", (decimal?)312m, (DateTime?)new DateTime(2025, 9, 11)),
                         (animal.Id, animal.NumeroDoLote, animal.NomeDoLocal, animal.UltimoPeso, animal.DataDoUltimoPeso));
            Assert.Equal("Animal não encontrado!", erro(servico.ConsultaAnimalPeloCodigo(banco.Sessao, "BR-9999")));

            var desempenho = dados<List<DesempenhoPorAnimalDTO>>(servico.ListaDesempenhoPorAnimal(banco.Sessao, corpo(new FiltroDeDesempenhoPorAnimalDTO
                { IdLocal = banco.Pasto, IdLote = lote, DataInicial = new DateTime(2025, 9, 1), DataFinal = new DateTime(2025, 9, 30) })));
            // For Mimosa: 10 days, a gain of 312 - 300 = 12 kg, and 12 / 10 = 1.2 kg a day. An
            // animal with a single weighing gets zeros.
            Assert.Equal(new[] { ("BR-0001", 10, 12m, 1.2m), ("BR-0002", 0, 0m, 0m) }, desempenho.Select(d => (d.Codigo, d.Dias, d.GanhoDePeso, d.GanhoMedioDiario)));

            // Two animals in the lot on the day of a 400.00 consumption: 200.00 each.
            servico.SalvaMovimentoDeRebanho(banco.Sessao, corpo(Movimento(lote, "ENTRADA", 2, 580m, new DateTime(2025, 9, 1))));
            // A new item and storage location at 2.00 each, so 200 consumed is worth 400.
            var (racao, armazem) = Racao("A");
            Assert.True(servico.SalvaConsumoDeRacoes(banco.Sessao, corpo(new ConsumoDeRacoesDTO { Data = new DateTime(2025, 9, 10), IdEmpresa = banco.Empresa, IdLote = lote,
                                                                                             IdItemDeEstoque = racao, IdLocalDeArmazenagem = armazem, Quantidade = 200m })).IsSucesso);
            var custos = dados<CustosDeAnimalDTO>(servico.ConsultaCustosDeAnimal(banco.Sessao, mimosa.Id.ToString()));
            Assert.Equal((400m, 2, 200m), custos.Custos.Select(c => (c.ValorDoLote, c.NumeroDeAnimaisDoLote, c.Valor)).Single());
            // ValorTotal matches the single share of this one consumption.
            Assert.Equal(200m, custos.ValorTotal);
            Assert.Equal("Animal não encontrado!", erro(servico.ConsultaCustosDeAnimal(banco.Sessao, "999")));
        }

        [Fact]
        public void transferencia_move_animais_em_estoque_e_sai_inteira()
        {
            var origem = Lote(banco.Confinamento, "T-1");
            var destino = Lote(banco.Pasto, "T-2");
            // The origin lot starts with 20 animals and 6000 kg.
            servico.SalvaMovimentoDeRebanho(banco.Sessao, corpo(Movimento(origem, "ENTRADA", 20, 6000m, new DateTime(2025, 5, 2))));
            var transferencia = new TransferenciaDeAnimaisDTO { Data = new DateTime(2025, 5, 10), IdEmpresa = banco.Empresa, IdTipoDeMovimento = 2,
                                                                IdLoteDeOrigem = origem, IdLoteDeDestino = destino, NumeroDeAnimais = 8, Peso = 2400m };
            // The id returned is that of the exit side of the transfer, which is later read and
            // deleted.
            var saida = dados<IdentificadorDTO>(servico.SalvaTransferenciaDeAnimais(banco.Sessao, corpo(transferencia))).Id;

            // The day before the transfer the stock is unchanged; on the day the origin holds 20 -
            // 8 = 12 animals and 6000 - 2400 = 3600 kg.
            Assert.Equal(new[] { ("T-1", 20, 6000m) }, Estoque(banco.Confinamento, "2025-05-09").Select(a => (a.NumeroDoLote, a.NumeroDeAnimais, a.Peso)));
            Assert.Equal(new[] { ("T-1", 12, 3600m) }, Estoque(banco.Confinamento, "2025-05-10").Select(a => (a.NumeroDoLote, a.NumeroDeAnimais, a.Peso)));
            // The destination receives the same 8 animals and 2400 kg on the same day.
            Assert.Equal(new[] { ("T-2", 8, 2400m) }, Estoque(banco.Pasto, "2025-05-10").Where(a => a.IdLote == destino).Select(a => (a.NumeroDoLote, a.NumeroDeAnimais, a.Peso)));

            transferencia.NumeroDeAnimais = 13;
            // Without an Id this is a second transfer; 13 are asked while 12 remain.
            Assert.Equal("Saldo de animais do lote T-1 insuficiente em 10/05/2025!", erro(servico.SalvaTransferenciaDeAnimais(banco.Sessao, corpo(transferencia))));
            transferencia.IdLoteDeDestino = origem;
            Assert.Equal("Lote de destino igual ao lote de origem!", erro(servico.SalvaTransferenciaDeAnimais(banco.Sessao, corpo(transferencia))));
            var lado = dados<MovimentoDeRebanhoDTO>(servico.ConsultaMovimentoDeRebanho(banco.Sessao, saida.ToString()));
            // The exit side points to the transfer through IdTransferencia, which equals its own
            // id.
            Assert.Equal(saida, lado.IdTransferencia);
            // A transfer movement cannot be saved as a plain herd movement.
            Assert.StartsWith("Movimento de transferência", erro(servico.SalvaMovimentoDeRebanho(banco.Sessao, corpo(lado))));

            // Deleting the exit takes the entry with it.
            Assert.True(servico.ExcluiMovimentosDeRebanho(banco.Sessao, corpo(new[] { saida })).IsSucesso);
            Assert.Empty(Estoque(banco.Pasto, "2025-05-10").Where(a => a.IdLote == destino));
            // With the transfer gone, the origin is back to its 20 animals.
            Assert.Equal(20, Estoque(banco.Confinamento, "2025-05-10").Single().NumeroDeAnimais);
            Assert.Equal("Data inválida!", erro(servico.ListaAnimaisEmEstoque(banco.Sessao, banco.Pasto.ToString(), "0", "ontem")));
        }
    }
}
