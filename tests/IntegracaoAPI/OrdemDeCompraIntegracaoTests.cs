/*
 * Checks, inside a transaction that is always rolled back, how an order built from an integration
 * request is saved, read back, sent again, turned into payable forecasts, given new instalments,
 * cancelled and deleted, and how the instalment validator answers. NumaTransacao hands each test a
 * Repositorio and a grava callback that inserts rows and submits them, so their generated Ids can
 * be used at once. Pedido builds a fresh request on each call, so a test may change it freely.
 * SalvaELe saves an order and returns a copy read from the database. Previsoes lists the forecasts
 * stored for one order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DataAccess.Context;
using DataAccess.Entity;
using DataTransfer.DTO;
using Domain.Administracao;
using Domain.Compras;
using Domain.entity;
using VeldeVik.localServices;
using Xunit;

namespace Tests.IntegracaoAPI
{
    /// <summary>
    /// What SalvaOrdemDeCompra and SalvaParcelasDeOrdemDeCompra do with an order (Atualiza from the
    /// integrator's request, its instalments and payable forecasts) and the rules of
    /// ParcelasDeOrdemDeCompraIntegracaoValidator, on rows of TESTE_INTEGRACAO_API written in a
    /// transaction that is never committed.
    /// </summary>
    [Collection("IntegracaoAPI")]
    public class OrdemDeCompraIntegracaoTests
    {
        /// <summary>
        /// The finally block rolls back and ends the unit of work even when an assertion throws
        /// inside acao, so no row a test writes outlives it.
        /// </summary>
        private static void NumaTransacao(Action<Repositorio, Action<BasicEntity[]>> acao)
        {
            // The cache is fetched before the try so that the finally block can clear its system
            // parameters as well.
            var cache = DataAccess.Cache.CacheProvider.RecuperaCache(BancoDeIntegracaoFixture.Banco);
            try
            {
                WorkingUnit.InitWithoutSession(BancoDeIntegracaoFixture.Banco);
                WorkingUnit.StartTransaction();
                var db = WorkingUnit.GetDb();
                // All work in the transaction is done as user 1.
                db.IdUsuario = 1;
                cache.ParametrosDeSistema = null;
                // The grava callback inserts each entity into the table of its runtime type and
                // submits at once, so the Ids are filled on the objects before the test reads them
                // (for example fornecedor.Id in Pedido). The cached parameters are cleared after
                // each write so that parameter rows just inserted, such as the limits of the
                // validator test, are the ones in effect.
                acao(new Repositorio(), linhas =>
                {
                    foreach (var linha in linhas)
                        db.GetTable(linha.GetType()).InsertOnSubmit(linha);
                    db.SubmitChanges();
                    cache.ParametrosDeSistema = null;
                });
            }
            finally
            {
                // The cached parameters are cleared again after the rollback so that no value read
                // inside the transaction is used afterwards.
                WorkingUnit.RollbackTransaction();
                WorkingUnit.FinalizeWork();
                cache.ParametrosDeSistema = null;
            }
        }

        /// <summary>
        /// Gives the day a number of days from today as a dd/MM/yyyy string, the form the request
        /// DTOs carry. Dia(30) is thirty days ahead, and Dia(-1) is yesterday, which is used for an
        /// exchange reference date and for an instalment that is already due.
        /// </summary>
        private static string Dia(int dias) => DateTime.Today.AddDays(dias).ToString("dd/MM/yyyy");

        /// <summary>
        /// Only the first item has an origin (requisition item 91), so when the order is read back
        /// the items hold 1 and 0 origins. No Cambio is set, so the stored order has no currency.
        /// The instalments of 200 and 300 add up to the net value of 500.
        /// </summary>
        private static OrdemDeCompraIntegracaoRequestDTO Pedido(int idFornecedor) => new OrdemDeCompraIntegracaoRequestDTO
        {
            Data = Dia(0), TipoDeOrdem = "Compra", Titulo = "ADUBO DA SAFRA", IdEmpresa = 1, IdFornecedor = idFornecedor, IdAnoAgricola = 3,
            CondicaoDePagamento = "30/60", FormaDePagamento = "Boleto", NumeroDoPedido = "PED-7", IsPreAprovada = true,
            EnderecoDeEntrega = new OrdemDeCompraIntegracaoRequestDTO.EnderecoDTO { Logradouro = "ESTRADA DO SILO", Cidade = "RIO VERDE", Estado = "GO", Cep = "75900000" },
            Itens = new List<OrdemDeCompraIntegracaoRequestDTO.ItemDTO>
            {
                new OrdemDeCompraIntegracaoRequestDTO.ItemDTO { IdItemDeEstoque = 40, IdUnidadeDeMedida = 2, Quantidade = 10, PrecoUnitario = 50m, ValorDoDesconto = 20m, ValorRateioDesconto = 5m, Destino = "Estoque",
                                                                Origens = new List<OrdemDeCompraIntegracaoRequestDTO.OrigemDTO> { new OrdemDeCompraIntegracaoRequestDTO.OrigemDTO { IdItemDeRequisicao = 91, Quantidade = 10 } } },
                new OrdemDeCompraIntegracaoRequestDTO.ItemDTO { IdItemDeEstoque = 41, IdUnidadeDeMedida = 2, Quantidade = 2, PrecoUnitario = 12.5m, Destino = "Estoque" }
            },
            // 500 - 20 - 5 + 25 = 500
            Parcelas = new List<OrdemDeCompraIntegracaoRequestDTO.ParcelaDTO>
            {
                new OrdemDeCompraIntegracaoRequestDTO.ParcelaDTO { NumeroParcela = 1, DataVencimento = Dia(30), Valor = 200m },
                new OrdemDeCompraIntegracaoRequestDTO.ParcelaDTO { NumeroParcela = 2, DataVencimento = Dia(60), Valor = 300m }
            }
        };

        /// <summary>
        /// SubmitChanges gives a new order its Id before Consulta reads it back, so the assertions
        /// see the stored state rather than the object in memory. The copy that is read back is
        /// given the repository, as a new order is, before its methods are called.
        /// </summary>
        private static OrdemDeCompraBO SalvaELe(Repositorio r, OrdemDeCompraBO ordem)
        {
            r.OrdensDeCompras.Salva(ordem);
            r.SubmitChanges();
            var lida = r.OrdensDeCompras.Consulta(ordem.Id);
            lida.Repositorio = r;
            return lida;
        }

        /// <summary>
        /// The forecasts are ordered by due date, so Skip(1) picks the second instalment and the
        /// value sequences come out in instalment order.
        /// </summary>
        private static List<ContaAPagar> Previsoes(int idOrdem) =>
            WorkingUnit.GetDb().GetTable<ContaAPagar>().Where(c => c.Origem == OrdemDeCompraBO.OrigemDasPrevisoes && c.IdOrigem == idOrdem).OrderBy(c => c.DataVencimento).ToList();

        [Fact]
        public void ordem_integrada_salva_e_lida_e_suas_previsoes_substituidas_com_as_parcelas()
        {
            NumaTransacao((r, grava) =>
            {
                var fornecedor = new ClienteFornecedorEntity { Nome = "ADUBOS DO CERRADO", IsFornecedor = true, Ativo = true };
                grava(new BasicEntity[] { fornecedor });
                var ordem = new OrdemDeCompraBO { Repositorio = r };
                ordem.Atualiza(Pedido(fornecedor.Id));
                var lida = SalvaELe(r, ordem);
                // IsPreAprovada in the request becomes IsAprovada on the stored order. The net
                // value is 500.
                Assert.Equal((true, "ADUBO DA SAFRA", (int?)3, "PED-7", "RIO VERDE", (int?)null, 500m), (lida.IsAprovada, lida.Titulo, lida.IdAnoAgricola, lida.NumeroDoPedido, lida.EnderecoDeEntrega.Cidade, lida.IdMoeda, lida.ValorLiquido));
                Assert.Null(lida.EnderecoDeCobranca);
                // The second item was sent with no discounts, so it reads back as 0 and 0 with no
                // origins.
                Assert.Equal(new[] { (40, 20m, 5m, "Estoque", 1), (41, 0m, 0m, "Estoque", 0) }, lida.Itens.Select(i => (i.IdItem.Value, i.ValorDoDesconto, i.ValorRateioDesconto, i.Destino, i.Origens.Count)));
                Assert.Equal(new[] { (DateTime.Today.AddDays(30), 200m), (DateTime.Today.AddDays(60), 300m) }, lida.Parcelas.Select(p => (p.DataVencimento, p.Valor)));

                // Sent again with one item, the first keeps its id and the other goes.
                var pedido = Pedido(fornecedor.Id);
                // Removing the 2 × 12.5 item leaves a net value of 500 - 25 = 475. Setting the
                // second instalment to 275 makes the instalments 200 + 275 = 475, which matches
                // it.
                pedido.Itens.RemoveAt(1);
                pedido.Parcelas[1].Valor = 275m;
                // The item's Id is kept so the test can show that the remaining item was updated
                // in place rather than recreated.
                var idDoItem = lida.Itens[0].Id;
                lida.Atualiza(pedido);
                lida = SalvaELe(r, lida);
                Assert.Equal((idDoItem, 475m), (lida.Itens.Single().Id, lida.ValorLiquido));

                // The forecasts: one per instalment, from the order; new instalments replace them.
                r.ContasAPagar.Salva(lida.GeraPrevisoesDeContasAPagar());
                r.SubmitChanges();
                // Each forecast takes the order's supplier and agricultural year, the order Id as
                // document number, the instalment number as a string, and an observation built
                // from the order Id and title.
                Assert.Equal(new[] { (fornecedor.Id, (int?)3, lida.Id.ToString(), "2", 275m, (DateTime?)DateTime.Today.AddDays(60), "Ordem de compra " + lida.Id + " - ADUBO DA SAFRA") },
                             Previsoes(lida.Id).Skip(1).Select(c => (c.IdFornecedor.Value, c.IdAnoAgricola, c.NumeroDocumento, c.NumeroParcela, c.ValorPrincipal, c.DataVencimento, c.Observacoes)));
                // The three new instalments are 175 + 150 + 150 = 475, equal to the order's net
                // value.
                lida.AtualizaParcelas(new ParcelasDeOrdemDeCompraIntegracaoRequestDTO
                {
                    IdOrdem = lida.Id,
                    Parcelas = new[] { 15, 45, 75 }.Select((d, n) => new ParcelasDeOrdemDeCompraIntegracaoRequestDTO.ParcelaDTO { NumeroParcela = n + 1, DataVencimento = Dia(d), Valor = n == 0 ? 175m : 150m }).ToList()
                });
                lida = SalvaELe(r, lida);
                // The old forecasts are deleted before new ones are generated. Without this step
                // the order would have 2 + 3 = 5 forecasts, and the assertion of three values
                // would fail.
                r.ContasAPagar.ExcluiContasAPagar(OrdemDeCompraBO.OrigemDasPrevisoes, lida.Id);
                r.ContasAPagar.Salva(lida.GeraPrevisoesDeContasAPagar());
                r.SubmitChanges();
                Assert.Equal(new[] { 175m, 150m, 150m }, Previsoes(lida.Id).Select(c => c.ValorPrincipal));
                Assert.Equal(3, lida.Parcelas.Count);

                // A cancelled order is not updated; deleting the order takes its instalments.
                lida.Cancela();
                // Once the order is cancelled, Atualiza throws, and the message names the order
                // Id.
                Assert.Equal($"Ordem de compra {lida.Id} cancelada!", Assert.Throws<Exception>(() => lida.Atualiza(pedido)).Message);
                r.OrdensDeCompras.ExcluiOrdem(lida.Id);
                r.SubmitChanges();
                // The order's instalment rows are read directly from their table to show that
                // deleting the order removed them.
                Assert.Empty(WorkingUnit.GetDb().GetTable<ParcelaDeOrdemDeCompraEntity>().Where(p => p.IdOrdem == lida.Id).ToList());
            });
        }

        [Fact]
        public void previsoes_de_ordem_em_moeda_estrangeira_levam_seu_documento_a_taxa_da_ordem()
        {
            NumaTransacao((r, grava) =>
            {
                var fornecedor = new ClienteFornecedorEntity { Nome = "IMPORTADORA NORTE", IsFornecedor = true, Ativo = true };
                var dolar = new MoedaEntity { Nome = "DÓLAR", Simbolo = "US$" };
                grava(new BasicEntity[] { fornecedor, dolar });
                var pedido = Pedido(fornecedor.Id);
                // The request carries its own rate of 5.2, with yesterday as the reference date.
                pedido.Cambio = new OrdemDeCompraIntegracaoRequestDTO.CambioDTO { IdMoeda = dolar.Id, DataDeReferencia = Dia(-1), TaxaDeCambio = 5.2m };
                var ordem = new OrdemDeCompraBO { Repositorio = r };
                ordem.Atualiza(pedido);
                ordem = SalvaELe(r, ordem);
                // No rate of the currency is stored: the order's own rate values it.
                Assert.Equal((dolar.Id, 5.2m, DateTime.Today.AddDays(-1), 2600m), (ordem.IdMoeda.Value, ordem.TaxaDeCambio.Value, ordem.DataDoCambio.Value, ordem.ValorLiquidoEmMoedaCorrente));

                var previsoes = ordem.GeraPrevisoesDeContasAPagar();
                // The payables are submitted first so that they have their Ids before their
                // documents are saved. Each document is then found by the Id of its payable.
                r.ContasAPagar.Salva(previsoes);
                r.SubmitChanges();
                r.DocumentosEmMoedaEstrangeira.Salva(previsoes.Where(p => p.DocumentoEmMoedaEstrangeira != null).Select(p => p.DocumentoEmMoedaEstrangeira));
                r.SubmitChanges();
                var contas = Previsoes(ordem.Id);
                // Each value is the instalment times the order's rate: 200 × 5.2 = 1040 and 300 ×
                // 5.2 = 1560.
                Assert.Equal(new[] { 1040m, 1560m }, contas.Select(c => c.ValorPrincipal));
                var documentos = contas.Select(c => r.DocumentosEmMoedaEstrangeira.Consulta("Conta a Pagar", c.Id)).ToList();
                Assert.Equal(new[] { (dolar.Id, 200m, 5.2m, 1040m), (dolar.Id, 300m, 5.2m, 1560m) }, documentos.Select(d => (d.IdMoeda, d.ValorEmMoedaEstrangeira, d.TaxaDeCambio, d.ValorEmMoedaCorrente)));

                // Deleting the order's forecasts takes their documents.
                r.ContasAPagar.ExcluiContasAPagar(OrdemDeCompraBO.OrigemDasPrevisoes, ordem.Id);
                r.SubmitChanges();
                Assert.Empty(Previsoes(ordem.Id));
                Assert.All(contas, c => Assert.Null(r.DocumentosEmMoedaEstrangeira.Consulta("Conta a Pagar", c.Id)));
            });
        }

        [Fact]
        public void parcelas_validadas_contra_a_ordem_as_permissoes_e_o_limite_de_vencimento()
        {
            NumaTransacao((r, grava) =>
            {
                var fornecedor = new ClienteFornecedorEntity { Nome = "SERVIÇOS AÉREOS", IsFornecedor = true, Ativo = true };
                // These rows set a maximum of 3 instalments and a minimum of 10 days before an
                // instalment may fall due.
                grava(new BasicEntity[] { fornecedor, new ParametroDeSistemaEntity { Nome = "NUMERO_MAXIMO_DE_PARCELAS", Valor = "3" },
                                          new ParametroDeSistemaEntity { Nome = "LIMITE_MIN_DIAS_VENC_CONTAS_A_PAGAR", Valor = "10" } });
                // Each call stores a new order from Pedido, with its situation forced, and returns
                // the order's Id.
                Func<Enumeradores.OrdemDeCompraSituacao, int> ordem = situacao =>
                {
                    var o = new OrdemDeCompraBO { Repositorio = r };
                    o.Atualiza(Pedido(fornecedor.Id));
                    o.Situacao = (int)situacao;
                    return SalvaELe(r, o).Id;
                };
                // Numbers the instalments from 1 in the order given. The due dates are counted in
                // days from today.
                Func<int, (int dias, decimal valor, string mes)[], List<string>> valida = (id, parcelas) => new ParcelasDeOrdemDeCompraIntegracaoValidator(r).ValidaParcelas(new ParcelasDeOrdemDeCompraIntegracaoRequestDTO
                {
                    IdOrdem = id,
                    Parcelas = parcelas.Select((p, n) => new ParcelasDeOrdemDeCompraIntegracaoRequestDTO.ParcelaDTO { NumeroParcela = n + 1, DataVencimento = Dia(p.dias), Valor = p.valor, MesDeReferencia = p.mes }).ToList()
                });
                // These instalments pass every rule: 200 + 300 = 500 equals the order, both fall
                // due after the 10-day limit, and 202611 is a valid month of reference.
                var boas = new[] { (30, 200m, (string)null), (60, 300m, "202611") };

                // The order must exist and be neither cancelled nor awaiting approval.
                Assert.Equal("ID da ordem de compra é obrigatório!", Assert.Throws<Exception>(() => valida(0, boas)).Message);
                Assert.Equal("Ordem de compra não encontrada!", Assert.Throws<Exception>(() => valida(99999, boas)).Message);
                Assert.Equal("Ordem de compra cancelada!", Assert.Throws<Exception>(() => valida(ordem(Enumeradores.OrdemDeCompraSituacao.Cancelada), boas)).Message);
                Assert.Equal("Ordem de compra aguardando aprovação!", Assert.Throws<Exception>(() => valida(ordem(Enumeradores.OrdemDeCompraSituacao.PendenteAprovacao), boas)).Message);
                var aprovada = ordem(Enumeradores.OrdemDeCompraSituacao.Aprovada);
                Assert.Equal("Parcelas não informadas!", Assert.Throws<Exception>(() => valida(aprovada, new (int, decimal, string)[0])).Message);

                // Without the three forecast permissions the user is refused, and each instalment fault is listed.
                Assert.Equal(new[] { "Usuário não possui as permissões necessárias para incluir, alterar e excluir previsões de contas a pagar!" }, valida(aprovada, boas));
                // The three forecast permissions are granted to profile 1.
                grava(new[] { Enumeradores.Funcionalidades.AdicionarPrevisaoDeContasAPagar, Enumeradores.Funcionalidades.AlterarPrevisaoDeContasAPagar, Enumeradores.Funcionalidades.ExcluirPrevisaoDeContasAPagar }
                      .Select(f => (BasicEntity)new PermissaoPorFuncionalidadeEntity { IdPerfil = 1, IdElementoDeInterface = (int)f }).ToArray());
                Assert.Empty(valida(aprovada, boas));
                // A trace of this case: four instalments exceed the maximum of 3; instalment 2 has
                // a value of 0; month 13 is invalid; instalment 4 fell due yesterday; its due date
                // (-1) comes after day 50; the total of 200 + 0 + 100 + 100 = 400 is not 500; and
                // 100 falls below the 10-day limit, where the stored instalments at days 30 and 60
                // put nothing.
                Assert.Equal(new[] { "O número máximo de parcelas é 3!", "Valor não informado para a parcela 2!", "Mês do mês de referência inválido para a parcela 3!",
                                     "Parcela 4 já está vencida!", "Os vencimentos das parcelas estão fora da ordem cronológica!", "O valor total das parcelas difere do valor da ordem!",
                                     "O valor total das parcelas com vencimento abaixo do limite mínimo de 10 dias é maior que o valor total das parcelas com vencimento abaixo do limite mínimo da versão original das parcelas!" },
                             valida(aprovada, new[] { (30, 200m, null), (40, 0m, null), (50, 100m, "202613"), (-1, 100m, null) }));

                // Below the 10-day limit no more may fall due than the stored instalments put there, unless the profile may.
                var cedo = new[] { (5, 200m, (string)null), (60, 300m, null) };
                // The 200 due at day 5 is more than the stored instalments placed below the limit,
                // which is nothing.
                Assert.Equal(new[] { "O valor total das parcelas com vencimento abaixo do limite mínimo de 10 dias é maior que o valor total das parcelas com vencimento abaixo do limite mínimo da versão original das parcelas!" }, valida(aprovada, cedo));
                grava(new BasicEntity[] { new PermissaoPorFuncionalidadeEntity { IdPerfil = 1, IdElementoDeInterface = (int)Enumeradores.Funcionalidades.PermitirVencimentoInferiorAoLimiteEmContaAPagar } });
                // With the extra permission, the same instalments pass.
                Assert.Empty(valida(aprovada, cedo));
            });
        }
    }
}
