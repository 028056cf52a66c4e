/*
 * Calls ComprasAPIService with the fixture's session, as the host would, passing request bodies as
 * JSON streams and reading JSON back out of the responses. Each test seeds its own rows with grava
 * and checks stored results through NoBanco. Both of these run in a unit of work and then clear
 * the cached system parameters. The fleet test opens a local SMTP listener to receive the
 * notification mail. The freight test checks that edits replace entries and deliveries. The last
 * test checks the refusal of an order item under commitment control and the deletion of a payable
 * through its integration.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using DataAccess.Context;
using DataAccess.Entity;
using DataTransfer.DTO;
using DataTransfer.DTO.IntegracaoFrotas;
using Domain.entity;
using Newtonsoft.Json;
using VeldeVik.services;
using Xunit;

namespace Tests.ComprasAPI
{
    /// <summary>
    /// ComprasAPIService called as the host calls it: the fleet service orders, commitment
    /// control, a payable's integration removed and purchase freight.
    /// </summary>
    public class ComprasAPIServiceTests : IClassFixture<BancoDeComprasFixture>
    {
        /// <summary>
        /// Shared across the tests of this class; rows one test adds stay visible to the others.
        /// </summary>
        private readonly BancoDeComprasFixture banco;
        /// <summary>
        /// xUnit creates a new test class instance for each test, so each test gets its own service
        /// object.
        /// </summary>
        private readonly ComprasAPIService servico = new ComprasAPIService();

        public ComprasAPIServiceTests(BancoDeComprasFixture banco)
        {
            this.banco = banco;
        }

        /// <summary>
        /// Serializes the content to UTF-8 JSON, the form the service reads request bodies in.
        /// </summary>
        private static Stream corpo(object conteudo) => new MemoryStream(Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(conteudo)));

        /// <summary>
        /// Fails with the service's own message when the call was not successful, then deserializes
        /// Dados into the expected type.
        /// </summary>
        private static T dados<T>(ApiResponseDTO resposta)
        {
            Assert.True(resposta.IsSucesso, resposta.Mensagem);
            return JsonConvert.DeserializeObject<T>(resposta.Dados);
        }

        /// <summary>
        /// Runs an action on the database in its own unit, submits its changes, then clears the
        /// cached system parameters so parameter rows written here are not hidden by values cached
        /// before. The finally block closes the unit even when the action throws.
        /// </summary>
        private T NoBanco<T>(Func<AppDataContext, T> acao)
        {
            try
            {
                WorkingUnit.InitWithoutSession(BancoDeComprasFixture.Banco);
                var db = WorkingUnit.GetDb();
                var resultado = acao(db);
                db.SubmitChanges();
                DataAccess.Cache.CacheProvider.RecuperaCache(BancoDeComprasFixture.Banco).ParametrosDeSistema = null;
                return resultado;
            }
            finally
            {
                WorkingUnit.FinalizeWork();
            }
        }

        /// <summary>
        /// Inserts each row into the table for its runtime type and submits, so the entities come
        /// back with their ids for later rows and service calls.
        /// </summary>
        private void grava(params BasicEntity[] linhas) => NoBanco(db =>
        {
            foreach (var linha in linhas)
                db.GetTable(linha.GetType()).InsertOnSubmit(linha);
            db.SubmitChanges();
            return 0;
        });

        [Fact]
        public void ordens_de_servico_frotas_a_vincular_faturadas_com_rebate_e_notificadas_ao_cliente()
        {
            var cliente = new ClienteFornecedorEntity { Nome = "TRANSPORTES RIO CLARO", Cnpj = "33444555000166", Ativo = true };
            var oficina = new ClienteFornecedorEntity { Nome = "OFICINA DIESEL", Cnpj = "66777888000199", IsFornecedor = true, Ativo = true };
            // Registers the client, revenue and rebate accounts and the parameters that name them
            // by reduced code, before any order is billed.
            grava(cliente, oficina, new ContaContabilEntity { Nome = "CLIENTES", CodigoReduzido = 1120, Grau = 5 },
                  new ContaContabilEntity { Nome = "RECEITAS DE SERVIÇOS DE FROTAS", CodigoReduzido = 3120, Grau = 5 },
                  new ContaContabilEntity { Nome = "RECEITAS DE REBATES", CodigoReduzido = 3130, Grau = 5 },
                  new ParametroDeSistemaEntity { Nome = "CONTA_CONTABIL_CLIENTES", Valor = "1120" },
                  new ParametroDeSistemaEntity { Nome = "CONTA_CONTABIL_RECEITAS_DE_SERVICOS_DE_FROTAS", Valor = "3120" },
                  new ParametroDeSistemaEntity { Nome = "CONTA_CONTABIL_RECEITAS_DE_REBATES", Valor = "3130" });
            // A closed order with value 4000 and a 5% rebate.
            var comRebate = new OrdemDeServicoFrotasEntity { IdEmpresa = banco.Empresa, Numero = "OS-77", DataDeAbertura = new DateTime(2025, 8, 1), DataDeEncerramento = new DateTime(2025, 8, 3),
                                                             Descricao = "TROCA DE EMBREAGEM", IdCliente = cliente.Id, IdFornecedor = oficina.Id, Valor = 4000m, PercentualDeRebate = 5m };
            // OS-78 has no closing date, so it is still open.
            var aberta = new OrdemDeServicoFrotasEntity { IdEmpresa = banco.Empresa, Numero = "OS-78", DataDeAbertura = new DateTime(2025, 8, 2), Descricao = "REVISÃO", IdCliente = cliente.Id, Valor = 900m };
            // The client's NF-e email becomes the recipient of the notification.
            grava(comRebate, aberta, new EnderecoDeClienteFornecedorEntity { IdClienteFornecedor = cliente.Id, IdMunicipio = 1, EmailNFe = "frota@rioclaro.example" });

            // A search by description for REVIS matches only REVISÃO, so the open order is the
            // only one to link.
            Assert.Equal(new[] { "OS-78" }, dados<List<OrdemDeServicoDTO>>(servico.ListaOrdensDeComprasFrotasAVincular(banco.Sessao, "DESCRICAO", "REVIS")).Select(o => o.Numero));
            // The company filter returns both orders of the fixture's first company.
            Assert.Equal(2, dados<List<OrdemDeServicoDTO>>(servico.ListaOrdensDeServicosFrotas(banco.Sessao, corpo(new FiltroDeOrdensDeServicosFrotasDTO { IdsEmpresas = { banco.Empresa } }))).Count);

            // An open order stops the whole batch; a closed one is billed to the client and its rebate to the workshop.
            Assert.Equal("Ordem de serviço OS-78 não encerrada!", servico.AtribuiSituacaoFaturadaAOrdensDeServicosFrotas(banco.Sessao, corpo(new[] { comRebate.Id, aberta.Id })).Mensagem);
            // The same call succeeds once only the closed order is sent.
            Assert.True(servico.AtribuiSituacaoFaturadaAOrdensDeServicosFrotas(banco.Sessao, corpo(new[] { comRebate.Id })).IsSucesso);
            var faturaveis = NoBanco(db => db.GetTable<FaturavelEntity>().Where(f => f.IdOrigem == comRebate.Id).OrderBy(f => f.Id).ToList());
            // The client is billed the full 4000, and the workshop 200, which is 5% of 4000.
            Assert.Equal(new[] { (cliente.Id, 4000m), (oficina.Id, 200m) }, faturaveis.Select(f => (f.IdCliente, f.Valor)));
            Assert.Equal("Faturada", NoBanco(db => db.GetTable<EventoDeIntegracaoFrotasEntity>().Single(e => e.IdOrdemDeServico == comRebate.Id).Situacao));
            // Billing an already billed order is refused with its number.
            Assert.Equal("Ordem de serviço OS-77 já faturada!", servico.AtribuiSituacaoFaturadaAOrdensDeServicosFrotas(banco.Sessao, corpo(new[] { comRebate.Id })).Mensagem);
            // Once billed, OS-77 is no longer offered for linking.
            Assert.Empty(dados<List<OrdemDeServicoDTO>>(servico.ListaOrdensDeComprasFrotasAVincular(banco.Sessao, "NUMERO", "OS-77")));

            // Port 0 lets the system pick a free loopback port, which the email account below then
            // uses.
            var servidor = new TcpListener(IPAddress.Loopback, 0);
            servidor.Start();
            try
            {
                var conta = new ContaDeEmailEntity { Descricao = "FROTAS", ServidorSMTP = "127.0.0.1", Porta = ((IPEndPoint)servidor.LocalEndpoint).Port, Usuario = "frotas@fazenda.example", EmailParaResposta = "frotas@fazenda.example" };
                grava(conta);
                // The parameter points the fleet notifications to the account just created.
                grava(new ParametroDeSistemaEntity { Nome = "ID_CONTA_EMAIL_ORDENS_DE_SERVICOS_FROTAS", Valor = conta.Id.ToString() });
                // Starts receiving on the listener before the service sends, and gives back a task
                // whose result holds the recipients and text received.
                var recebido = SolicitacoesDeAprovacaoTests.ServidorSmtp(servidor);
                Assert.True(servico.EnviaEmailsDeNotificacaoDeOrdensDeServicosFrotas(banco.Sessao, corpo(new[] { comRebate.Id })).IsSucesso);
                // Waits at most 20 seconds so a mail that never arrives fails the test instead of
                // hanging it.
                Assert.True(recebido.Wait(TimeSpan.FromSeconds(20)));
                Assert.Equal(new[] { "frota@rioclaro.example" }, recebido.Result.destinatarios);
                Assert.Contains("frotas@fazenda.example", recebido.Result.texto);
            }
            finally
            {
                // Stops the listener even when an assertion fails, freeing the port.
                servidor.Stop();
            }
        }

        [Fact]
        public void frete_de_compra_contabilizado_entrega_o_item_da_ordem_e_e_listado()
        {
            var ano = new AnoAgricolaEntity { AnoFormatado = "2025/2026", DataInicial = new DateTime(2025, 7, 1), DataFinal = new DateTime(2026, 6, 30) };
            var fretes = new ContaContabilEntity { Nome = "FRETES A PAGAR", CodigoReduzido = 2150, Grau = 5 };
            var insumos = new ContaContabilEntity { Nome = "FRETES SOBRE INSUMOS", CodigoReduzido = 4150, Grau = 5 };
            // The parameter names the freight payable account by reduced code 2150.
            grava(ano, fretes, insumos, new ParametroDeSistemaEntity { Nome = "CONTA_CONTABIL_FRETES_A_PAGAR", Valor = "2150" });
            // Builds a freight document for the second order item, which was ordered with quantity
            // 1. The accounting splits the whole 800 to the input freight account.
            Func<int, decimal, ConhecimentoDeTransporteDTO> conhecimento = (id, quantidade) => new ConhecimentoDeTransporteDTO
            {
                Id = id, IdEmpresa = banco.Empresa, IdAnoAgricola = ano.Id, IdTransportador = banco.Fornecedor, Numero = "1234", DataDeEmissao = new DateTime(2025, 8, 5),
                Valor = 800m, IdItemDeOrdemDeCompra = banco.OutroItemDaOrdem, Quantidade = quantidade,
                ClassificacaoContabil = new ClassificacaoContabilDTO { IdEmpresa = banco.Empresa, Itens = new List<ClassificacaoContabilDTO.Item> { new ClassificacaoContabilDTO.Item { IdContaContabil = insumos.Id, Valor = 800m } } }
            };

            // Id 0 creates the freight document and returns its id and TimeStamp.
            var salvo = dados<IdentificadorDTO>(servico.SalvaConhecimentoDeTransporte(banco.Sessao, corpo(conhecimento(0, 1m))));
            // Edited, its entry and delivery are replaced; delivering more than ordered is refused and rolled back.
            var editado = conhecimento(salvo.Id, 1m);
            // The edit carries the TimeStamp returned by the first save.
            editado.TimeStamp = salvo.TimeStamp;
            Assert.True(servico.SalvaConhecimentoDeTransporte(banco.Sessao, corpo(editado)).IsSucesso);
            // A second new freight of 1 would bring delivery of the item to 2 against 1 ordered,
            // so it is refused with that quantity.
            Assert.StartsWith("Quantidade entregue do item FRETE DO ADUBO (2)", servico.SalvaConhecimentoDeTransporte(banco.Sessao, corpo(conhecimento(0, 1m))).Mensagem);
            var lancamentos = NoBanco(db => db.GetTable<LancamentoContabilEntity>().Where(l => l.Origem == "FreteDeCompra").ToList());
            // A single 800 entry after the edit shows the edit replaced the first entry, and the
            // refused save left none.
            Assert.Equal((salvo.Id, 800m), (lancamentos.Single().IdOrigem, lancamentos.Single().Valor.Value));
            // The delivered total stays at 1: the edit replaced the delivery and the refused save
            // added none.
            Assert.Equal(1m, NoBanco(db => db.GetTable<EntregaDeCompraEntity>().Where(e => e.IdItemDeOrdemDeCompra == banco.OutroItemDaOrdem).Sum(e => e.Quantidade)));

            var aLiquidar = dados<List<FreteDeCompraDTO>>(servico.ListaFretesDeCompras(banco.Sessao, "true", "false"));
            Assert.Equal(new[] { ("1234", "AGROPECUÁRIA BOA SAFRA", 800m) }, aLiquidar.Select(f => (f.Numero, f.NomeDoTransportador, f.Valor)));
            Assert.Empty(dados<List<FreteDeCompraDTO>>(servico.ListaFretesDeCompras(banco.Sessao, "false", "true")));
            // Of the two ids, 9999 matches no freight, so only the saved one is listed.
            Assert.Single(dados<List<FreteDeCompraDTO>>(servico.ListaFretesDeComprasIdentificados(banco.Sessao, corpo(new[] { salvo.Id, 9999 }))));
        }

        [Fact]
        public void empenho_exigido_e_conta_a_pagar_excluida_com_a_integracao()
        {
            // A company that controls purchases by commitment refuses an order item no approved requisition commits.
            NoBanco(db => db.GetTable<EmpresaEntity>().Cast<EmpresaEntity>().Single(e => e.Id == banco.OutraEmpresa).ControlarComprasPorEmpenho = true);
            var ordem = new OrdemDeCompraDTO { IdEmpresa = banco.OutraEmpresa, IdFornecedor = banco.Fornecedor, Data = new DateTime(2025, 8, 1), IdMoeda = 1,
                                               Itens = new List<OrdemDeCompraDTO.ItemDTO> { new OrdemDeCompraDTO.ItemDTO { Descricao = "LONA", Quantidade = 2, ValorUnitario = 50, Origens = new List<OrdemDeCompraDTO.OrigemDTO>() } } };
            // The order item has no origins, so no approved requisition commits it and the save is
            // refused.
            Assert.EndsWith("sem requisição de compra empenhada!", servico.SalvaOrdemDeCompra(banco.Sessao, corpo(ordem)).Mensagem);

            var conta = new ContaAPagar { Origem = "Nota Fiscal de Fornecedor", DataEmissao = new DateTime(2025, 8, 1), ValorPrincipal = 300m, IdFornecedor = banco.Fornecedor, NumeroDocumento = "NF 88" };
            grava(conta);
            // Links a fiscal note to the payable as a CONTA A PAGAR integration, so deleting the
            // integration also removes the payable.
            var integracao = new IntegracaoDeNotaFiscalDeFornecedor { IdNotaFiscal = 777, IdObjeto = conta.Id, TipoDeIntegracao = "CONTA A PAGAR", Valor = 300 };
            grava(integracao);
            Assert.True(servico.ExcluiIntegracaoDeNotaFiscalDeEntrada(banco.Sessao, corpo(new ExclusaoDTO { Ids = new List<int> { integracao.Id } })).IsSucesso);
            Assert.False(NoBanco(db => db.GetTable<ContaAPagar>().Cast<ContaAPagar>().Any(c => c.Id == conta.Id)));
            // The last CONTAS A PAGAR transaction holds the supplier name among its parameters.
            Assert.Contains("Fornecedor: AGROPECUÁRIA BOA SAFRA", NoBanco(db => db.GetTable<TransacaoRealizadaEntity>().Where(t => t.Tela == "CONTAS A PAGAR").ToList().Last().Parametros));

        }
    }
}
