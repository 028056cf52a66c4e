/*
 * Exercises VendasAPIService by calling its methods directly, as the REST host would, with the
 * administrator's session from the collection fixture. Each test first writes its own rows through
 * grava, then calls the service. Request bodies go in as JSON streams built by corpo. Answers come
 * back in the ApiResponseDTO envelope and are read by dados on success or erro on refusal. Effects
 * are checked by reading the database back through grava. All tests share one database, so each
 * narrows its checks to the ids, numbers or periods it created.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using DataAccess.Context;
using DataAccess.Entity;
using DataTransfer.DTO;
using Domain.entity;
using Domain.Administracao;
using Infra.Type;
using Newtonsoft.Json;
using VeldeVik.services;
using Xunit;

namespace Tests.VendasAPI
{
    /// <summary>
    /// The jobs of VendasAPIService, called as the REST host calls them with a session of
    /// the administrator, on TESTE_VENDAS_API and rows each test writes.
    /// </summary>
    [Collection("VendasAPI")]
    public class VendasAPIServiceTests
    {
        /// <summary>
        /// Session id taken from the fixture, passed as the first argument of every service call in
        /// place of the route segment the REST host would supply.
        /// </summary>
        private readonly string sessao;
        /// <summary>
        /// xUnit builds a new instance of the class for each test, so every test gets its own
        /// service object; the database and session are what the tests share.
        /// </summary>
        private readonly VendasAPIService servico = new VendasAPIService();

        /// <summary>
        /// xUnit supplies the fixture of the "VendasAPI" collection; only its session id is kept.
        /// </summary>
        public VendasAPIServiceTests(BancoVendasAPIFixture banco)
        {
            sessao = banco.Sessao;
        }

        /// <summary>
        /// Serializes the object to UTF-8 JSON in a MemoryStream positioned at zero, which is the
        /// body form the service's Stream operations read. A bare id, an array or a DTO all go
        /// through here.
        /// </summary>
        private static Stream corpo(object conteudo) => new MemoryStream(Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(conteudo)));

        /// <summary>
        /// The assertion carries the service's own Mensagem, so a failed call reports why. Dados is
        /// JSON text inside the envelope, hence the second deserialization into T.
        /// </summary>
        private static T dados<T>(ApiResponseDTO resposta)
        {
            Assert.True(resposta.IsSucesso, resposta.Mensagem);
            return JsonConvert.DeserializeObject<T>(resposta.Dados);
        }

        /// <summary>
        /// Counterpart of dados: asserts the call was refused and returns the message, so tests can
        /// compare it with the exact text the service produces.
        /// </summary>
        private static string erro(ApiResponseDTO resposta)
        {
            Assert.False(resposta.IsSucesso);
            return resposta.Mensagem;
        }

        /// <summary>
        /// Runs the delegate through NFeEmissaoTests.naUnidade and returns its result. Tests use it
        /// both for writes and for reads after a service call, returning a dummy 0 when there is
        /// nothing to return.
        /// </summary>
        private static T grava<T>(Func<Repositorio, T> trabalho) => NFeEmissaoTests.naUnidade(trabalho);

        /// <summary>
        /// Writes a system parameter and commits it before touching the cache, so the row is
        /// already in the database when the cached parameter list is dropped.
        /// </summary>
        private static void parametro(Repositorio r, string nome, string valor)
        {
            r.Db.GetTable<ParametroDeSistemaEntity>().InsertOnSubmit(new ParametroDeSistemaEntity { Nome = nome, Valor = valor });
            r.SubmitChanges();
            // Setting the database's cached ParametrosDeSistema to null discards any list read
            // before this insert, so a later reader cannot be served a list without the new
            // parameter.
            DataAccess.Cache.CacheProvider.RecuperaCache(BancoVendasAPIFixture.Banco).ParametrosDeSistema = null;
        }

        [Fact]
        public void ContratosDoAnoDoClienteComEntregaAutorizadaEDaEmpresa()
        {
            // C-2 is inserted before C-1, so the C-1, C-2 order asserted below comes from the
            // service's sorting and not from insertion order.
            var (c, ano) = grava(r =>
            {
                var c = NFeEmissaoTests.cadastros(r);
                var ano = new AnoAgricolaEntity { AnoFormatado = "2025/2026", DataInicial = new DateTime(2025, 7, 1), DataFinal = new DateTime(2026, 6, 30) };
                r.Db.GetTable<AnoAgricolaEntity>().InsertOnSubmit(ano);
                // Commits the year first so that ano.Id is assigned before the contracts refer to
                // it.
                r.SubmitChanges();
                r.Db.GetTable<ContratoDeVendaDeGraosEntity>().InsertAllOnSubmit(new[]
                {
                    new ContratoDeVendaDeGraosEntity { Numero = "C-2", IdEmpresa = c.IdEmpresa, IdCliente = c.IdCliente, IdAnoAgricola = ano.Id, IdItemDeEstoque = c.IdItem, VolumeNegociado = 60000, IsEntregaAutorizada = true },
                    new ContratoDeVendaDeGraosEntity { Numero = "C-1", NumeroDoContratoDoCliente = "X9", IdEmpresa = c.IdEmpresa, IdCliente = c.IdCliente, IdAnoAgricola = ano.Id, IdItemDeEstoque = c.IdItem, VolumeNegociado = 30000 }
                });
                r.SubmitChanges();
                return (c, ano.Id);
            });
            // A year created by this test alone holds exactly one item and one client, which is
            // why each level of the tree can be taken with Single.
            var arvore = dados<ArvoreDeContratosDeVendaDeGraosDTO>(servico.ListaContratosDoAno(sessao, ano.ToString()));
            var cliente = arvore.AnosAgricolas.Single().ItensDeEstoque.Single().Clientes.Single();
            Assert.Equal(new[] { "C-1", "C-2" }, cliente.Contratos.Select(x => x.Numero));
            // The description adds the client's own contract number in parentheses when there is
            // one: C-1 with X9 becomes "C-1 (X9)", while C-2 has none and stays "C-2".
            Assert.Equal(new[] { "C-1 (X9)", "C-2" }, dados<List<DataAccess.Reader.ContratoDeVendaDeGraosReader.Contrato>>(servico.ListaContratosDoCliente(sessao, c.IdEmpresa.ToString(), c.IdCliente.ToString(), ano.ToString(), c.IdItem.ToString())).Select(x => x.Descricao));
            // Only C-2 has IsEntregaAutorizada set, so the list of contracts with delivery
            // authorised holds just "C-2".
            Assert.Equal(new[] { "C-2" }, dados<List<DataAccess.Reader.ContratoDeVendaDeGraosReader.Contrato>>(servico.ListaContratosComEntregaAutorizada(sessao, c.IdItem.ToString(), c.IdCliente.ToString(), ano.ToString())).Select(x => x.Descricao));
            // No year is passed here, so both contracts of the company and client are counted.
            Assert.Equal(2, dados<List<DataAccess.Reader.ContratoDeVendaDeGraosReader.Contrato>>(servico.ListaContratosDaEmpresaECliente(sessao, c.IdEmpresa.ToString(), c.IdCliente.ToString())).Count);
        }

        /// <summary>An outgoing note saved past the service (the jobs that read notes).</summary>
        private static int notaGravada(Repositorio r, (int IdEmpresa, int IdInscricao, int IdCliente, int IdItem, int IdUnidade, int IdNatureza) c, decimal quantidade, decimal preco, Action<Domain.Vendas.NotaFiscalDeSaidaBO> ajuste = null)
        {
            // Builds the note with NFeEmissaoTests.nota and sets its type to the invoice note. The
            // optional ajuste runs before Salva, so changes such as the carrier, freight or order
            // are stored with the note. Salva goes through the repository, bypassing the service;
            // the id is read after the commit.
            var nota = NFeEmissaoTests.nota(r, c, quantidade, preco);
            nota.IdTipo = Constants.VO.TipoDeNotaFiscalDeSaidaVO.NotaFiscalFatura.Id;
            ajuste?.Invoke(nota);
            r.NotasFiscaisDeSaida.Salva(nota);
            r.SubmitChanges();
            return nota.Id;
        }

        [Fact]
        public void ConfirmacaoDeEntregaDoItemDaNota()
        {
            var (c, idNota) = grava(r =>
            {
                var c = NFeEmissaoTests.cadastros(r);
                var idNota = notaGravada(r, c, 1000m, 2m);
                // notaGravada's note has a single item, which Single asserts; its id is needed to
                // confirm delivery against that item.
                var idItem = r.Db.GetTable<ItemDeNotaFiscalDeSaidaEntity>().Where(i => i.IdNota == idNota).Select(i => i.Id).Single();
                var confirmacao = new ConfirmacaoDeEntregaEntity { IdNota = idNota, DataDaEntrega = DateTime.Today };
                r.Db.GetTable<ConfirmacaoDeEntregaEntity>().InsertOnSubmit(confirmacao);
                // The confirmation is committed first so its Id exists for the item row that
                // points to it.
                r.SubmitChanges();
                r.Db.GetTable<ItemDeConfirmacaoDeEntregaEntity>().InsertOnSubmit(new ItemDeConfirmacaoDeEntregaEntity { IdConfirmacao = confirmacao.Id, IdItemDeNota = idItem, Quantidade = 990m });
                r.SubmitChanges();
                return (c, idNota);
            });
            // The period runs from yesterday to tomorrow so that today's delivery falls inside it.
            // Filtering by this test's company and client leaves just this confirmation.
            var filtro = new FiltroDeConfirmacoesDeEntregaDTO
            {
                Periodo = new BasicPeriodoDTO(DateTime.Today.AddDays(-1), DateTime.Today.AddDays(1)),
                IdsEmpresas = new List<int> { c.IdEmpresa }, IsFiltrarEmpresas = true, IdsClientes = new List<int> { c.IdCliente }, IsFiltrarClientes = true
            };
            var linha = dados<ConfirmacoesDeEntregaDTO>(servico.ListaConfirmacoesDeEntrega(sessao, corpo(filtro))).Confirmacoes.Single();
            // The note quantity is 1000 while 990 was confirmed, so the line carries both figures
            // separately.
            Assert.Equal((idNota, 1000m, 990m), (linha.IdNota, linha.QuantidadeDaNota, linha.QuantidadeConfirmada.Value));
        }

        [Fact]
        public void VendaAInadimplenteAguardaAprovacaoUmaVez()
        {
            var c = grava(r => NFeEmissaoTests.cadastros(r));
            var pedido = new VendaAInadimplenteDTO { IdOrigem = 7001, IdEmpresa = c.IdEmpresa, IdCliente = c.IdCliente, Valor = 5000m, Justificativa = "Cliente renegociou" };
            // The first request for origin 7001 is accepted.
            Assert.True(servico.SalvaSolicitacaoDeVendaAInadimplente(sessao, corpo(pedido)).IsSucesso);
            // An identical second request while the first is still pending is refused, so only one
            // approval exists for that document.
            Assert.Equal("Há outra solicitação pendente para o mesmo documento!", erro(servico.SalvaSolicitacaoDeVendaAInadimplente(sessao, corpo(pedido))));
            var aprovacao = grava(r => r.Aprovacoes.ListaAprovacoesPendentes(Constants.VO.OperacaoAAprovarVO.VendaAInadimplente.Codigo, 7001).Single());
            // The pending approval records user 1 as requester and the company of the request.
            Assert.Equal((1, c.IdEmpresa), (aprovacao.IdUsuarioSolicitante, aprovacao.IdEmpresa.Value));
        }

        [Fact]
        public void RelatoriosDeVendasEDeItensDoPeriodo()
        {
            // A note of 300 units at 3 each gives a net value of 300 × 3 = 900, which the report
            // below must show.
            grava(r => notaGravada(r, NFeEmissaoTests.cadastros(r), 300m, 3m));
            var hoje = DateTime.Today.ToString("yyyyMMdd");
            // Report dates travel as dd-MM-yyyy strings, as in the REST route.
            var vendas = dados<List<DataAccess.Reader.RelatorioDeVendasReader.Venda>>(servico.RelatorioDeVendas(sessao, DateTime.Today.ToString("dd-MM-yyyy"), DateTime.Today.ToString("dd-MM-yyyy")));
            Assert.Contains(vendas, v => v.Quantidade == 300m && v.ValorLiquido == 900m);
            // A period in 2001 precedes every row the tests write, so the list must be empty.
            Assert.False(dados<List<DataAccess.Reader.RelatorioDeVendasReader.Venda>>(servico.RelatorioDeVendas(sessao, "01-01-2001", "31-01-2001")).Any());
            Assert.True(servico.RelatorioDeItens(sessao, DateTime.Today.ToString("dd-MM-yyyy"), DateTime.Today.ToString("dd-MM-yyyy")).IsSucesso);
        }

        [Fact]
        public void NaturezaSalvaListadaConsultadaEExcluida()
        {
            var natureza = new NaturezaDeOperacaoDTO { Nome = "REMESSA", Descricao = "REMESSA PARA ARMAZENAGEM", Cfop = "5905" };
            // The id returned by the save drives the consult and the deletions that follow.
            var id = dados<IdentificadorDTO>(servico.SalvaNaturezaDeOperacao(sessao, corpo(natureza))).Id;
            Assert.True(servico.ListaNaturezasDeOperacoes(sessao).Dados.Contains("REMESSA PARA ARMAZENAGEM"));
            Assert.True(servico.ConsultaNaturezaDeOperacao(sessao, id.ToString()).Dados.Contains("5905"));
            Assert.True(servico.ExcluiNaturezaDeOperacao(sessao, corpo(id)).IsSucesso);
            // A second deletion of the same id is refused because the record no longer exists.
            Assert.False(servico.ExcluiNaturezaDeOperacao(sessao, corpo(id)).IsSucesso);
        }

        [Fact]
        public void FretesALiquidarELiquidados()
        {
            var (aLiquidar, liquidado) = grava(r =>
            {
                var c = NFeEmissaoTests.cadastros(r);
                // The carrier is committed first so its Id can be set on both notes.
                var transportadora = new ClienteFornecedorEntity { Nome = "TRANSPORTES NORTE", Cnpj = "77888999000166", Ativo = true };
                r.Db.GetTable<ClienteFornecedorEntity>().InsertOnSubmit(transportadora);
                r.SubmitChanges();
                // Both notes get the carrier and a freight of 150 on their single item, set before
                // they are saved.
                Action<Domain.Vendas.NotaFiscalDeSaidaBO> frete = n => { n.IdTransportadora = transportadora.Id; n.Itens.Single().ValorFrete = 150m; };
                var a = notaGravada(r, c, 100m, 10m, frete);
                var b = notaGravada(r, c, 100m, 10m, frete);
                // Marks the second note's freight as settled today; the change to the loaded
                // entity is written by the SubmitChanges that follows.
                r.Db.GetTable<NotaFiscalDeSaidaEntity>().Cast<NotaFiscalDeSaidaEntity>().Where(n => n.Id == b).Single().DataDeLiquidacaoDoFrete = DateTime.Today;
                r.SubmitChanges();
                return (a, b);
            });
            // With these two arguments the list holds the unsettled note a, with its 150 of
            // freight, and leaves out the settled note b.
            var abertos = dados<List<DataAccess.Reader.FretesDeVendasReader.Frete>>(servico.ListaFretesDeVendas(sessao, "true", "false"));
            Assert.Contains(abertos, f => f.IdNota == aLiquidar && f.ValorDoFrete == 150m);
            Assert.DoesNotContain(abertos, f => f.IdNota == liquidado);
            // Asking by id returns note b even though its freight is settled.
            Assert.Equal(new[] { liquidado }, dados<List<DataAccess.Reader.FretesDeVendasReader.Frete>>(servico.ListaFretesDeVendasIdentificados(sessao, corpo(new[] { liquidado }))).Select(f => f.IdNota));
        }

        [Fact]
        public void PedidoComSuasVendas()
        {
            var (c, idPedido) = grava(r =>
            {
                var c = NFeEmissaoTests.cadastros(r);
                // The order is committed first so the note can point to it through IdPedido.
                var pedido = new PedidoDeVendaEntity { IdEmpresa = c.IdEmpresa, Numero = "P-77", ValorTotal = 10000m, IdCliente = c.IdCliente, DataDoPedido = DateTime.Today };
                r.Db.GetTable<PedidoDeVendaEntity>().InsertOnSubmit(pedido);
                r.SubmitChanges();
                // 1000 units at 4 are invoiced against the order: 4000.
                notaGravada(r, c, 1000m, 4m, n => n.IdPedido = pedido.Id);
                return (c, pedido.Id);
            });
            var filtro = new FiltroDePedidosDeVendaDTO { IdsClientes = new List<int> { c.IdCliente }, IsFiltrarClientes = true };
            var pedido = dados<List<DataAccess.Reader.PedidosDeVendaReader.Pedido>>(servico.ListaPedidosDeVenda(sessao, corpo(filtro))).Single();
            // Of the 10000 ordered, 4000 is invoiced, leaving 10000 − 4000 = 6000 to invoice.
            Assert.Equal((10000m, 4000m, 6000m), (pedido.ValorTotal, pedido.ValorFaturado, pedido.SaldoAFaturar));
            Assert.Equal("P-77", dados<DataAccess.Reader.PedidosDeVendaReader.Pedido>(servico.ConsultaPedidoDeVenda(sessao, idPedido.ToString())).Numero);
            // The same order is found by company and number as by id.
            Assert.Equal(idPedido, dados<DataAccess.Reader.PedidosDeVendaReader.Pedido>(servico.ConsultaPedidoDeVendaDaEmpresaENumero(sessao, c.IdEmpresa.ToString(), "P-77")).Id);
            Assert.Equal(4000m, dados<List<DataAccess.Reader.VendasPorPedidoReader.Venda>>(servico.ListaVendasPorPedido(sessao, corpo(new FiltroDeVendasPorPedidoDTO { IdsPedidos = new List<int> { idPedido } }))).Single().ValorLiquido);
        }

        [Fact]
        public void FaturasDoMes()
        {
            grava(r =>
            {
                var c = NFeEmissaoTests.cadastros(r);
                // One invoice on 10 February and one on 1 March 2026, just across the month
                // boundary.
                r.Db.GetTable<FaturaEntity>().InsertAllOnSubmit(new[]
                {
                    new FaturaEntity { IdEmpresa = c.IdEmpresa, IdCliente = c.IdCliente, IdAnoAgricola = 1, TipoDeFatura = "Venda", DataDeEmissao = new DateTime(2026, 2, 10), ValorTotalBruto = 800m, ValorTotalLiquido = 800m },
                    new FaturaEntity { IdEmpresa = c.IdEmpresa, IdCliente = c.IdCliente, IdAnoAgricola = 1, TipoDeFatura = "Venda", DataDeEmissao = new DateTime(2026, 3, 1), ValorTotalBruto = 900m, ValorTotalLiquido = 900m }
                });
                r.SubmitChanges();
                return 0;
            });
            // Year "2026" and month "2" keep the February invoice of 800 and leave out the one
            // dated 1 March.
            Assert.Equal(new[] { 800m }, dados<List<DataAccess.Reader.FaturasReader.Fatura>>(servico.ListaFaturas(sessao, "2026", "2")).Select(f => f.ValorTotalLiquido));
        }

        /// <summary>Accounts by reduced code and the parameters naming them.</summary>
        private static Dictionary<string, int> contas(Repositorio r, params (string Parametro, int Codigo)[] contas)
        {
            // Maps each pair to an account id, keyed by the parameter name, or by the code as text
            // when the name is null. ("CONTA_CONTABIL_CLIENTES", 1201) and (null, 3301) give the
            // keys "CONTA_CONTABIL_CLIENTES" and "3301".
            var ids = new Dictionary<string, int>();
            foreach (var (nome, codigo) in contas)
            {
                // An account with the same reduced code that another test already created is
                // reused, so tests sharing code 1201 share one account.
                var conta = r.Db.GetTable<ContaContabilEntity>().Cast<ContaContabilEntity>().Where(x => x.CodigoReduzido == codigo).FirstOrDefault();
                if (conta == null)
                {
                    // A missing account is created at degree 5, named after its parameter or
                    // "CONTA " plus the code, and committed so its Id is known.
                    conta = new ContaContabilEntity { Nome = nome ?? "CONTA " + codigo, CodigoReduzido = codigo, Grau = 5 };
                    r.Db.GetTable<ContaContabilEntity>().InsertOnSubmit(conta);
                    r.SubmitChanges();
                }
                // The parameter is written only when absent, so a second test naming it does not
                // insert a duplicate. Its value is the reduced code as text.
                if (nome != null && !r.Db.GetTable<ParametroDeSistemaEntity>().Any(x => x.Nome == nome))
                    parametro(r, nome, codigo.ToString());
                ids[nome ?? codigo.ToString()] = conta.Id;
            }
            return ids;
        }

        private static int anoAgricola(Repositorio r)
        {
            // The year spans six months on either side of today, so notes and CT-es dated today
            // fall within it.
            var ano = new AnoAgricolaEntity { AnoFormatado = "ANO " + DateTime.Today.Year, DataInicial = DateTime.Today.AddMonths(-6), DataFinal = DateTime.Today.AddMonths(6) };
            r.Db.GetTable<AnoAgricolaEntity>().InsertOnSubmit(ano);
            r.SubmitChanges();
            return ano.Id;
        }

        [Fact]
        public void VendaGravadaBaixaOEstoqueEContabilizaEVendaSemSaldoERecusada()
        {
            var (c, local, receitas, clientes, ano) = grava(r =>
            {
                var c = NFeEmissaoTests.cadastros(r);
                // 1201 is the clients account named by its parameter, 3301 receives the sale
                // revenue, and 1301 is the stock group's account.
                var ids = contas(r, ("CONTA_CONTABIL_CLIENTES", 1201), (null, 3301), (null, 1301));
                var grupo = new GrupoDeEstoqueEntity { Nome = "GRAOS", IdContaContabil = ids["1301"] };
                var local = new LocalDeArmazenagemEntity { Nome = "SILO VENDAS", Ativo = true, IdEmpresa = c.IdEmpresa };
                r.Db.GetTable<GrupoDeEstoqueEntity>().InsertOnSubmit(grupo);
                r.Db.GetTable<LocalDeArmazenagemEntity>().InsertOnSubmit(local);
                r.SubmitChanges();
                // Putting the item in the new group and making the nature of operation accountable
                // are both written by the SubmitChanges below.
                r.Db.GetTable<ItemDeEstoqueEntity>().Cast<ItemDeEstoqueEntity>().Where(x => x.Id == c.IdItem).Single().IdGrupoDeEstoque = grupo.Id;
                r.Db.GetTable<NaturezaDeOperacaoEntity>().Cast<NaturezaDeOperacaoEntity>().Where(x => x.Id == c.IdNatureza).Single().IsContabilizavel = true;
                // Yesterday's entry of 1000 units into the new silo is the balance the sales draw
                // from.
                r.Db.GetTable<MovimentoDeEstoque>().InsertOnSubmit(new MovimentoDeEstoque
                {
                    IdItem = c.IdItem, IdLocal = local.Id, IdUsuario = 1, DataReferencia = DateTime.Today.AddDays(-1), DataEHora = DateTime.Now, Natureza = "ENTRADA",
                    Quantidade = 1000m, Valor = 1500m, Origem = "Ajuste", IdUnidadeDeMedida = c.IdUnidade, Multiplo = 1, NumeroDeVolumes = 1000m, IdUnidadeDeVolume = c.IdUnidade
                });
                r.SubmitChanges();
                return (c, local.Id, ids["3301"], ids["CONTA_CONTABIL_CLIENTES"], anoAgricola(r));
            });
            // Each call builds a new DTO for the given quantity at 2 per unit: 400 units give
            // products and net value of 400 × 2 = 800.
            Func<decimal, NotaFiscalDeSaidaDTO> venda = quantidade => new NotaFiscalDeSaidaDTO
            {
                Tipo = new NotaFiscalDeSaidaDTO.TipoDTO { Id = Constants.VO.TipoDeNotaFiscalDeSaidaVO.NotaFiscalFatura.Id },
                TipoDeNotaFiscal = 1, Finalidade = 1, IsConsumidorFinal = 0, ModalidadeFrete = 9, NumeroNotaFiscal = "55", SerieNotaFiscal = "1",
                DataDeEmissao = DateTime.Today, DataDeSaida = DateTime.Today, IdAnoAgricola = ano, IdEmpresa = c.IdEmpresa, IdCliente = c.IdCliente,
                IdInscricaoEstadual = c.IdInscricao, IdNaturezaDeOperacao = c.IdNatureza, ValorTotalDosProdutos = quantidade * 2m, ValorLiquido = quantidade * 2m,
                Duplicatas = new List<NotaFiscalDeSaidaDTO.DuplicataDTO>(), Volumes = new List<NotaFiscalDeSaidaDTO.VolumeDTO>(), Eventos = new List<NotaFiscalDeSaidaDTO.EventoDTO>(),
                NotasReferenciadas = new List<NotaFiscalDeSaidaDTO.NotaReferenciadaDTO>(), Retencoes = new List<NotaFiscalDeSaidaDTO.RetencaoDTO>(),
                Itens = new List<NotaFiscalDeSaidaDTO.ItemDTO>
                {
                    new NotaFiscalDeSaidaDTO.ItemDTO
                    {
                        ItemDeEstoque = new NotaFiscalDeSaidaDTO.ItemDeEstoqueDTO { Id = c.IdItem }, IdUnidadeDeMedida = c.IdUnidade, IdLocalDeArmazenagem = local,
                        Especificacoes = "SOJA EM GRAOS", Quantidade = quantidade, ValorUnitario = 2m, ValorTotal = quantidade * 2m, ValorLiquido = quantidade * 2m, CfopSaida = 6101,
                        CstIcms = "41", CstPis = "08", CstCofins = "08", CodificacaoDoCredito = new NotaFiscalDeSaidaDTO.CodificacaoContabilDTO { IdContaContabil = receitas }
                    }
                }
            };
            var salva = dados<NotaFiscalDeSaidaDTO>(servico.SalvaNotaFiscalDeSaida(sessao, corpo(venda(400m))));
            // Reads back the stock movement the service wrote with the note's origin text and id,
            // and the ledger entry for that note.
            var (saida, lancamento) = grava(r => (
                r.Db.GetTable<MovimentoDeEstoque>().Where(m => m.Origem == "Nota Fiscal de Saída" && m.IdOrigem == salva.Id).Select(m => new { m.Natureza, m.Quantidade, m.IdLocal }).Single(),
                r.LancamentosContabeis.Consulta("Nota Fiscal de Saída", salva.Id)));
            // The sale takes 400 out of the silo named in the item.
            Assert.Equal(("SAIDA", 400m, local), (saida.Natureza, saida.Quantidade, saida.IdLocal));
            // The entry debits clients and credits the revenue account with the note's 800.
            Assert.Equal(800m, lancamento.Debitos.Single(d => d.IdContaContabil == clientes).ValorDebito);
            Assert.Equal(800m, lancamento.Creditos.Single(d => d.IdContaContabil == receitas).ValorCredito);
            // 600 left in the silo: a sale of 700 is refused and leaves nothing behind, nor its card locked.
            Assert.NotNull(erro(servico.SalvaNotaFiscalDeSaida(sessao, corpo(venda(700m)))));
            // Only the first note numbered "55" exists, so the refused save stored nothing.
            Assert.Equal(1, grava(r => r.Db.GetTable<NotaFiscalDeSaidaEntity>().Count(n => n.NumeroNotaFiscal == "55")));
            // A new note that asks for a change of its due dates files the request for itself and its company.
            var comAlteracao = venda(600m);
            // 600 units are exactly what is left in the silo, so this sale is accepted. Its
            // proposed installment of 1200 equals 600 × 2.
            comAlteracao.AlteracaoDeDuplicatas = new AlteracaoDeDuplicatasDTO { DuplicatasPropostas = new List<AlteracaoDeDuplicatasDTO.DuplicataDTO> { new AlteracaoDeDuplicatasDTO.DuplicataDTO { NumeroParcela = 1, DataVencimento = DateTime.Today.AddDays(60), Valor = 1200m } } };
            var idNova = dados<NotaFiscalDeSaidaDTO>(servico.SalvaNotaFiscalDeSaida(sessao, corpo(comAlteracao))).Id;
            // The saved note's id is the origin of a pending approval for the due-date change.
            var aprovacao = grava(r => r.Aprovacoes.ListaAprovacoesPendentes(Constants.VO.OperacaoAAprovarVO.AlteracaoDeDuplicatasDeNFDeVenda.Codigo, idNova).Single());
            Assert.Equal(c.IdEmpresa, aprovacao.IdEmpresa.Value);
        }

        [Fact]
        public void NFeGeradaAssinadaPeloClienteTransmitidaEImpressa()
        {
            // The note is saved through the repository: 1000 units at 2.5 each.
            var idNota = grava(r => notaGravada(r, NFeEmissaoTests.cadastros(r), 1000m, 2.5m));
            var xml = dados<string>(servico.GeraXmlDeNFeDeSaidaEnvio(sessao, corpo(idNota)));
            Assert.Contains("<nNF>1</nNF>", xml);
            // Decodes the preview bytes as ASCII to check that the document begins with the PDF
            // header.
            Assert.StartsWith("%PDF", Encoding.ASCII.GetString(servico.GeraDanfePreview(sessao, corpo(idNota)).DadosAsByteArray));
            // The final DANFE is refused until the note is transmitted.
            Assert.Equal("Operação não permitida para nota não transmitida!", erro(servico.GeraDanfe(sessao, corpo(idNota))));
            // No vault here: the server cannot sign, so the client signs (as the test does with NFeService and its certificate).
            Assert.False(dados<bool>(servico.IsAssinaturaDeNFeNoServidor(sessao, "1")));
            const string semCertificado = "Não há certificado digital válido armazenado no servidor para esta empresa.";
            Assert.Equal(semCertificado, erro(servico.AssinaETransmiteNFe(sessao, corpo(idNota))));
            var assinado = grava(r =>
            {
                var nfe = new VeldeVik.localServices.NFeService(r);
                // The signing certificate is the test file VendasAPI/emitente.pfx next to the test
                // binaries, opened inside a unit of work.
                nfe.UsaCertificadoDoEmitente(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "VendasAPI", "emitente.pfx"), "teste");
                return nfe.AssinaNFe(xml);
            });
            // A transmission without the signed XML is refused before anything is sent.
            Assert.Equal("Arquivo XML assinado não informado!", erro(servico.TransmiteNFe(sessao, corpo(new EnvelopeArquivoXmlDTO { Id = idNota }))));
            var retorno = dados<RetornoSefazDTO>(servico.TransmiteNFe(sessao, corpo(new EnvelopeArquivoXmlDTO { Id = idNota, ArquivoXml = assinado })));
            Assert.True(retorno.IsSucesso, retorno.XMotivo);
            Assert.Equal("100", retorno.CStat);
            // Once authorised, the same note cannot be transmitted again.
            Assert.Equal("Operação não permitida para nota autorizada!", erro(servico.TransmiteNFe(sessao, corpo(new EnvelopeArquivoXmlDTO { Id = idNota, ArquivoXml = assinado }))));
            // ISO-8859-1 turns each byte into one character, so the digits of the access key can
            // be found in the DANFE bytes whatever else they contain.
            Assert.Contains(retorno.ChaveDeAcesso, Encoding.GetEncoding("ISO-8859-1").GetString(servico.GeraDanfe(sessao, corpo(idNota)).DadosAsByteArray));
            // Signing an event on the server needs the issuer's certificate from the vault, which has none here.
            Assert.Equal(semCertificado, erro(servico.AssinaETransmiteCancelamentoDeNFe(sessao, corpo(new SolicitacaoDeEventoDeNFeDTO { IdNota = idNota, Texto = "Venda desfeita pelo cliente." }))));
            Assert.Equal(semCertificado, erro(servico.AssinaETransmiteCartaDeCorrecaoDeNFe(sessao, corpo(new SolicitacaoDeEventoDeNFeDTO { IdNota = idNota, Texto = "Peso corrigido para 1000 kg." }))));
            // A cancellation the client obtained from SEFAZ is recorded.
            Assert.True(servico.RegistraCancelamentoDeNFe(sessao, corpo(new NotaFiscalDeSaidaDTO.EventoDTO { IdNota = idNota, CodigoSituacao = "135", NomeEvento = "Cancelamento", DataEHora = DateTime.Now })).IsSucesso);
            // Recording the cancellation the client obtained changes the note's situation to
            // "Cancelada".
            Assert.Equal("Cancelada", grava(r => r.NotasFiscaisDeSaida.Consulta(idNota).SituacaoNFe));
        }

        [Fact]
        public void MDFeNumeradoTransmitidoAutorizadoEncerradoENaoExcluido()
        {
            var c = grava(r =>
            {
                var c = NFeEmissaoTests.cadastros(r);
                // Turns on automatic MDF-e numbering for the issuer's registration, so the service
                // assigns the numbers returned in Dados.
                r.Db.GetTable<InscricaoEstadualEntity>().Cast<InscricaoEstadualEntity>().Where(i => i.Id == c.IdInscricao).Single().IsNumeracaoAutomaticaMDFe = true;
                r.SubmitChanges();
                return c;
            });
            var mdfe = new MDFeDTO { IdInscricaoEstadual = c.IdInscricao, DataDeEmissao = DateTime.Today, Ambiente = "Produção", UFInicio = "MT", UFFim = "GO", PlacaDoVeiculo = "ABC1D23", PesoBrutoDaCarga = 37000m, ValorDaCarga = 92500m, IdsCondutores = new List<int> { 5 } };
            var salvo = dados<IdentificadorDTO>(servico.SalvaMDFe(sessao, corpo(mdfe)));
            // The first manifest of this registration gets number "1".
            Assert.Equal("1", salvo.Dados);
            Assert.True(servico.RegistraTransmissaoDeMDFe(sessao, corpo(new AvisoDeTransmissaoDeMDFeDTO { IdMDFe = salvo.Id, NumeroReciboSefaz = "510000012345" })).IsSucesso);
            Assert.True(servico.RegistraAutorizacaoDeUsoDeMDFe(sessao, corpo(new AvisoDeAutorizacaoDeUsoDeMDFeDTO { IdMDFe = salvo.Id, DataDeEmissao = DateTime.Today, ChaveDeAcesso = "51" + new string('1', 42), NumeroProtocoloAutorizacao = "951000000000001", ArquivoXml = "<mdfeProc/>" })).IsSucesso);
            Assert.True(servico.RegistraAdicaoDeCondutorDeMDFe(sessao, corpo(new AdicaoDeCondutorEmMDFeDTO { IdMDFe = salvo.Id, IdCondutor = 6 })).IsSucesso);
            Assert.True(servico.RegistraEncerramentoDeMDFe(sessao, corpo(salvo.Id)).IsSucesso);
            var lido = dados<MDFeDTO>(servico.ConsultaMDFe(sessao, salvo.Id.ToString()));
            // Driver 5 came with the manifest and driver 6 was added later, so the list reads
            // "5,6"; the closing left it "Encerrado".
            Assert.Equal(("Encerrado", "1", "5,6"), (lido.Situacao, lido.NumeroDoManifesto, string.Join(",", lido.IdsCondutores)));
            Assert.Equal("Operação não permitida para MDFe encerrado!", erro(servico.ExcluiMDFe(sessao, corpo(salvo.Id))));
            // Setting the saved id turns the next SalvaMDFe into an update of the closed manifest,
            // which is refused.
            mdfe.Id = salvo.Id;
            Assert.Equal("Operação não permitida para MDFe encerrado!", erro(servico.SalvaMDFe(sessao, corpo(mdfe))));
            // With the MDF-e's own automatic numbering only the last manifest is deleted.
            mdfe.Id = 0;
            // A zero Id makes each save a new manifest. The tuple is evaluated left to right, so
            // segundo is saved first and gets number 2, terceiro gets 3.
            var (segundo, terceiro) = (dados<IdentificadorDTO>(servico.SalvaMDFe(sessao, corpo(mdfe))), dados<IdentificadorDTO>(servico.SalvaMDFe(sessao, corpo(mdfe))));
            Assert.Equal(("2", "3"), (segundo.Dados, terceiro.Dados));
            // Manifest 2 is not the last one, so deleting it is refused.
            Assert.Equal("Exclusão não permitida para impedir quebra de sequência da numeração!", erro(servico.ExcluiMDFe(sessao, corpo(segundo.Id))));
            Assert.True(servico.ExcluiMDFe(sessao, corpo(terceiro.Id)).IsSucesso);
        }

        [Fact]
        public void CTeComParticipantesParcelasELancamentoExcluidoAntesDeAutorizado()
        {
            // Accounts for clients and for freight revenue are created or reused together with the
            // registrations and a year around today.
            var (c, ano, ids) = grava(r => (NFeEmissaoTests.cadastros(r), anoAgricola(r), contas(r, ("CONTA_CONTABIL_CLIENTES", 1201), ("CONTA_CONTABIL_RECEITAS_DE_FRETES", 3401))));
            // Each call builds a new DTO, so changes made to one, such as the number of CT-e 121,
            // do not reach later saves. The sender is the payer, and its two installments of 1500
            // add up to the fare of 3000.
            Func<CTeDTO> cte = () => new CTeDTO
            {
                IdInscricaoEstadual = c.IdInscricao, IdAnoAgricola = ano, Ambiente = "Produção", Tomador = Domain.Vendas.CTeBO.TomadorRemetente,
                Identificacao = new CTeDTO.IdentificacaoDTO { NumeroDoCTe = "120", Serie = "1", DataDeEmissao = DateTime.Today, Cfop = 6353, NaturezaDaOperacao = "PRESTACAO DE SERVICO DE TRANSPORTE", UFInicio = "MT", UFFim = "GO" },
                Remetente = new CTeDTO.ParticipanteDTO { Nome = "FAZENDA BOA VISTA", Cpf = "12345678909", InscricaoEstadual = "13.555.666-1" },
                Destinatario = new CTeDTO.ParticipanteDTO { Nome = "CEREALISTA GOIANA", Cnpj = "44555666000199", InscricaoEstadual = "10.987.654-3" },
                Carga = new CTeDTO.CargaDTO { ProdutoPredominante = "SOJA", ValorDaCarga = 90000m, PesoBruto = 37000m },
                ChavesDasNFes = new List<string> { "51" + new string('2', 42) },
                ValorDaPrestacao = 3000m,
                Cobranca = new CTeDTO.CobrancaDTO
                {
                    Fatura = new CTeDTO.FaturaDTO { Numero = "120", ValorOriginal = 3000m, ValorLiquido = 3000m },
                    Duplicatas = new List<CTeDTO.DuplicataDTO>
                    {
                        new CTeDTO.DuplicataDTO { NumeroDaParcela = 1, DataDeVencimento = DateTime.Today.AddDays(30), Valor = 1500m },
                        new CTeDTO.DuplicataDTO { NumeroDaParcela = 2, DataDeVencimento = DateTime.Today.AddDays(60), Valor = 1500m }
                    }
                }
            };
            // Counts every client, to measure how many the CT-e saves register.
            Func<int> clientes = () => grava(r => r.Db.GetTable<ClienteFornecedorEntity>().Count());
            var antes = clientes();
            var salvo = dados<IdentificadorDTO>(servico.SalvaCTe(sessao, corpo(cte())));
            var lido = dados<CTeDTO>(servico.ConsultaCTe(sessao, salvo.Id.ToString()));
            // The sender was registered; the recipient is a client already there (same CNPJ and registration).
            Assert.Equal(antes + 1, clientes());
            Assert.Equal(("44555666000199", "10.987.654-3"), (lido.Destinatario.Cnpj, lido.Destinatario.InscricaoEstadual));
            // The receivables are found by the ids that the read-back installments carry.
            var (receber, lancamento) = grava(r => (r.ContasAReceber.Lista(lido.Cobranca.Duplicatas.Select(d => d.IdContaAReceber)), r.LancamentosContabeis.Consulta("CTe", salvo.Id)));
            // Because the sender is the payer, both receivables of 1500 are charged to the
            // sender's client record.
            Assert.Equal(new[] { (lido.Remetente.Id, 1500m), (lido.Remetente.Id, 1500m) }, receber.Select(x => (x.IdCliente, x.ValorPrincipal)));
            // The entry equals the fare of 3000, debiting clients and crediting freight revenue.
            Assert.Equal((3000m, ids["CONTA_CONTABIL_CLIENTES"], ids["CONTA_CONTABIL_RECEITAS_DE_FRETES"]), (lancamento.Valor.Value, lancamento.Debitos.Single().IdContaContabil, lancamento.Creditos.Single().IdContaContabil));
            // Saved again with the same sender: found by its CPF and registration, not registered twice.
            var novo = cte();
            novo.Identificacao.NumeroDoCTe = "121";
            var outro = dados<CTeDTO>(servico.ConsultaCTe(sessao, dados<IdentificadorDTO>(servico.SalvaCTe(sessao, corpo(novo))).Id.ToString()));
            // The second CT-e points to the same sender and the client count stays at one above
            // the start.
            Assert.Equal((lido.Remetente.Id, antes + 1), (outro.Remetente.Id, clientes()));
            // Deleted before authorisation: the bill, its receivables and its entry go.
            Assert.True(servico.ExcluiCTe(sessao, corpo(salvo.Id)).IsSucesso, "exclusão");
            Assert.Empty(grava(r => r.ContasAReceber.Lista(lido.Cobranca.Duplicatas.Select(d => d.IdContaAReceber))));
            Assert.Null(grava(r => r.LancamentosContabeis.Consulta("CTe", salvo.Id)));
            // An authorised bill in production is not deleted.
            Assert.True(servico.RegistraAutorizacaoDeUsoDeCTe(sessao, corpo(new AvisoDeAutorizacaoDeUsoDeCTeDTO { IdCTe = outro.Id, ChaveDeAcesso = "51" + new string('3', 42), NumeroProtocoloAutorizacao = "151000000000009", ArquivoXml = "<cteProc/>" })).IsSucesso);
            Assert.Equal("Operação não permitida para CTe autorizado!", erro(servico.ExcluiCTe(sessao, corpo(outro.Id))));
            // With the CT-e's own automatic numbering only the last one is deleted.
            grava(r => { r.Db.GetTable<InscricaoEstadualEntity>().Cast<InscricaoEstadualEntity>().Where(i => i.Id == c.IdInscricao).Single().IsNumeracaoAutomaticaCTe = true; r.SubmitChanges(); return 0; });
            // The tuple is evaluated left to right, so penultimo is saved before ultimo.
            var (penultimo, ultimo) = (dados<IdentificadorDTO>(servico.SalvaCTe(sessao, corpo(cte()))).Id, dados<IdentificadorDTO>(servico.SalvaCTe(sessao, corpo(cte()))).Id);
            // Only the last number of the sequence can be deleted, so the earlier one is refused.
            Assert.Equal("Exclusão não permitida para impedir quebra de sequência da numeração!", erro(servico.ExcluiCTe(sessao, corpo(penultimo))));
            Assert.True(servico.ExcluiCTe(sessao, corpo(ultimo)).IsSucesso);
        }

        [Fact]
        public void SituacoesEClassesTributarias()
        {
            // Only success is checked, not the contents of the lists.
            Assert.True(servico.ListaSituacoesTributarias(sessao).IsSucesso);
            Assert.True(servico.ListaClassesTributarias(sessao).IsSucesso);
        }
    }

}
