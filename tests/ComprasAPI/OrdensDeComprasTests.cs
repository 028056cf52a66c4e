/*
 * Drives purchase orders and service measurements through ComprasAPIService and the repository,
 * then checks the stored rows and the service answers. NaSessao wraps each step in its own
 * session-bound unit of work and transaction. It commits on success and rolls back on any
 * exception, so a refused step leaves no rows. Tests that depend on the purchase limit call Alcada
 * first: it sets user 1's limit to 10000, adds the approval-by-limit parameter once, and drops the
 * cached system parameters. All tests share one BancoDeComprasFixture, so rows from one test
 * remain for the others.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DataAccess.Context;
using DataAccess.Entity;
using DataAccess.Reader;
using DataTransfer.DTO;
using Domain.Compras;
using Xunit;

namespace Tests.ComprasAPI
{
    /// <summary>
    /// Purchase orders: approval by the purchase limit (alçada) of the session's user,
    /// cancellation, and deletion refused while an invoice delivers the order.
    /// </summary>
    public class OrdensDeComprasTests : IClassFixture<BancoDeComprasFixture>
    {
        private readonly BancoDeComprasFixture banco;

        public OrdensDeComprasTests(BancoDeComprasFixture banco)
        {
            this.banco = banco;
        }

        /// <summary>
        /// Runs one step as the fixture session's user and returns its result; the step's changes
        /// last only if it finishes without throwing.
        /// </summary>
        private T NaSessao<T>(Func<Repositorio, T> acao)
        {
            try
            {
                WorkingUnit.Init(banco.Sessao);
                WorkingUnit.StartTransaction();
                var resultado = acao(new Repositorio());
                WorkingUnit.CommitTransaction();
                return resultado;
            }
            catch
            {
                // Rolls back so a refused step writes nothing, then rethrows the original
                // exception for Assert.Throws to inspect.
                WorkingUnit.RollbackTransaction();
                throw;
            }
            finally
            {
                // Always releases the unit of work so the next NaSessao call can initialise a
                // fresh one.
                WorkingUnit.FinalizeWork();
            }
        }

        /// <summary>
        /// One service instance serves all calls in a test, and each call receives the session and
        /// body explicitly.
        /// </summary>
        private readonly VeldeVik.services.ComprasAPIService servico = new VeldeVik.services.ComprasAPIService();

        /// <summary>
        /// Serialises any object to JSON in a UTF-8 MemoryStream, the body shape the service
        /// methods accept.
        /// </summary>
        private static System.IO.Stream corpo(object conteudo) => new System.IO.MemoryStream(System.Text.Encoding.UTF8.GetBytes(Newtonsoft.Json.JsonConvert.SerializeObject(conteudo)));

        /// <summary>
        /// Fails the test with the service message when the call was refused. The not-found lookups
        /// below succeed with Dados deserialising to null.
        /// </summary>
        private static T dados<T>(ApiResponseDTO resposta)
        {
            Assert.True(resposta.IsSucesso, resposta.Mensagem);
            return Newtonsoft.Json.JsonConvert.DeserializeObject<T>(resposta.Dados);
        }

        /// <summary>SalvaOrdemDeCompra, its refusal thrown, answering the order saved.</summary>
        private OrdemDeCompraBO Salva(OrdemDeCompraDTO dto)
        {
            var resposta = servico.SalvaOrdemDeCompra(banco.Sessao, corpo(dto));
            if (!resposta.IsSucesso)
                throw new Exception(resposta.Mensagem);
            // The saved order is read back in a fresh session, so the returned BO carries stored
            // values such as the approval and the item ids.
            var id = Newtonsoft.Json.JsonConvert.DeserializeObject<IdentificadorDTO>(resposta.Dados).Id;
            return NaSessao(r => r.OrdensDeCompras.Consulta(id));
        }

        /// <summary>
        /// One seed item at unit price 300, whose single requisition origin (item 77) covers the
        /// full quantity. The net value is therefore quantity × 300: 30 gives 9000 and 40 gives
        /// 12000.
        /// </summary>
        private static OrdemDeCompraDTO Ordem(int idFornecedor, decimal quantidade, bool aprovar) => new OrdemDeCompraDTO
        {
            IdEmpresa = 1, IdFornecedor = idFornecedor, Data = new DateTime(2025, 6, 2), Aprovar = aprovar,
            Itens = { new OrdemDeCompraDTO.ItemDTO { Descricao = "SEMENTE DE SOJA", Quantidade = quantidade, ValorUnitario = 300m, Origens = { new OrdemDeCompraDTO.OrigemDTO { IdItemDeRequisicao = 77, QuantidadeRequisitada = quantidade } } } }
        };

        /// <summary>The administrator may approve up to 10.000, with approval by authority limit on.</summary>
        private void Alcada() => NaSessao(r =>
        {
            var db = WorkingUnit.GetDb();
            // User 1 is the session's user, and it appears as IdUsuarioAprovador 1 once an order
            // is approved.
            db.GetTable<UsuarioEntity>().Cast<UsuarioEntity>().Where(u => u.Id == 1).First().ValorAlcadaCompras = 10000m;
            // Inserted only when absent, because the fixture is shared and Alcada runs in more
            // than one test.
            if (!db.GetTable<ParametroDeSistemaEntity>().Any(p => p.Nome == "APROVAR_ORDENS_DE_COMPRA_POR_ALCADA"))
                db.GetTable<ParametroDeSistemaEntity>().InsertOnSubmit(new ParametroDeSistemaEntity { Nome = "APROVAR_ORDENS_DE_COMPRA_POR_ALCADA", Valor = "S" });
            db.SubmitChanges();
            // Drops the cached system parameters for this database, so the newly inserted
            // parameter is not hidden by an earlier copy.
            DataAccess.Cache.CacheProvider.RecuperaCache(BancoDeComprasFixture.Banco).ParametrosDeSistema = null;
            return 0;
        });

        [Fact]
        public void ordem_em_moeda_estrangeira_valorada_pela_cotacao_na_alcada_e_no_documento_em_moeda_estrangeira()
        {
            Alcada();
            // Creates a foreign currency with a single rate row (purchase 4.9, sale 5).
            var dolar = NaSessao(r =>
            {
                var db = WorkingUnit.GetDb();
                var moeda = new MoedaEntity { Nome = "DÓLAR", Simbolo = "US$" };
                db.GetTable<MoedaEntity>().InsertOnSubmit(moeda);
                db.SubmitChanges();
                db.GetTable<ValorDeMoedaEntity>().InsertOnSubmit(new ValorDeMoedaEntity { IdMoeda = moeda.Id, Data = new DateTime(2025, 5, 30), ValorCompra = 4.9m, ValorVenda = 5m });
                db.SubmitChanges();
                return moeda.Id;
            });
            // The method group is held as a delegate so it can be called inside the Assert.Throws
            // lambdas.
            Func<OrdemDeCompraDTO, OrdemDeCompraBO> salva = Salva;
            // 10 x 300 = 3.000 in the foreign currency, 15.000 at 5,00: beyond the limit.
            var dto = Ordem(banco.Fornecedor, 10, true);
            dto.IdMoeda = dolar;
            Assert.Equal("Alçada insuficiente!", Assert.Throws<Exception>(() => salva(dto)).Message);
            // 6 × 300 = 1800 in the foreign currency, which is 9000 at 5 and within the limit of
            // 10000.
            dto.Itens[0].Quantidade = 6;
            var ordem = salva(dto);
            var documento = NaSessao(r => r.DocumentosEmMoedaEstrangeira.Consulta("Ordem de Compra", ordem.Id));
            // The sale rate of 5 is the one stored, not the purchase rate of 4.9: 1800 × 5 = 9000.
            Assert.Equal((dolar, 1800m, 5m, 9000m), (documento.IdMoeda, documento.ValorEmMoedaEstrangeira, documento.TaxaDeCambio, documento.ValorEmMoedaCorrente));

            // Back in local currency the record goes; a date without a rate is refused.
            dto.IdOrdem = ordem.Id; dto.IdMoeda = 1; dto.TimeStamp = NaSessao(r => r.OrdensDeCompras.Consulta(ordem.Id)).TimeStamp;
            salva(dto);
            // Once back in currency 1, the order's foreign-currency record is deleted.
            Assert.Null(NaSessao(r => r.DocumentosEmMoedaEstrangeira.Consulta("Ordem de Compra", ordem.Id)));
            var semCotacao = Ordem(banco.Fornecedor, 1, false);
            semCotacao.IdMoeda = dolar; semCotacao.Data = new DateTime(2025, 1, 10);
            // No rate row matches this date, so the save is refused with the currency id and the
            // date in the message.
            Assert.Equal($"Cotação da moeda {dolar} em 10/01/2025 não encontrada!", Assert.Throws<Exception>(() => salva(semCotacao)).Message);
        }

        [Fact]
        public void ordem_aprovada_dentro_da_alcada_cancelada_e_excluida_so_sem_notas()
        {
            Alcada();

            // 40 x 300 = 12.000 exceeds the limit of 10.000: refused, nothing saved; 30 x 300 passes.
            Assert.Equal("Alçada insuficiente!", Assert.Throws<Exception>(() => Salva(Ordem(banco.Fornecedor, 40, true))).Message);
            // No item with quantity 40 exists afterwards, so the rollback undid the refused save
            // entirely.
            Assert.Empty(NaSessao(r => WorkingUnit.GetDb().GetTable<ItemDeOrdemDeCompraEntity>().Where(i => i.Quantidade == 40).ToList()));
            var aprovada = Salva(Ordem(banco.Fornecedor, 30, true));
            var lida = NaSessao(r => r.OrdensDeCompras.Consulta(aprovada.Id));
            // Approval records user 1 and the net 30 × 300 = 9000, and the item keeps its
            // requisition origin 77.
            Assert.Equal((true, (int?)1, 9000m, 77), (lida.IsAprovada, lida.IdUsuarioAprovador, lida.ValorLiquido, lida.Itens.Single().Origens.Single().IdItemDeRequisicao));
            var pendente = Salva(Ordem(banco.Fornecedor, 50, false));
            // With Aprovar false the order is saved unapproved even though 50 × 300 = 15000
            // exceeds the limit.
            Assert.False(pendente.IsAprovada);

            // Cancelled once; a cancelled order is neither cancelled again nor approved.
            NaSessao(r => { var o = r.OrdensDeCompras.Consulta(pendente.Id); o.Cancela(); r.OrdensDeCompras.Salva(o); r.SubmitChanges(); return 0; });
            // Cancela throws on an order that is already cancelled, and NaSessao rolls the session
            // back.
            Assert.Equal($"Ordem de compra {pendente.Id} já cancelada!", Assert.Throws<Exception>(() => NaSessao(r => { r.OrdensDeCompras.Consulta(pendente.Id).Cancela(); return 0; })).Message);
            Assert.Equal($"Ordem de compra {pendente.Id} cancelada!", Assert.Throws<Exception>(() => NaSessao(r =>
            {
                var o = r.OrdensDeCompras.Consulta(pendente.Id);
                // The BO read from the repository is given it explicitly before Aprova is called.
                o.Repositorio = r;
                o.Aprova(r.Usuarios.ConsultaUsuarioDaSessao());
                return 0;
            })).Message);

            // An invoice delivering the approved order keeps it from being deleted; the cancelled one goes.
            NaSessao(r =>
            {
                var db = WorkingUnit.GetDb();
                // Written straight to the tables, bypassing the invoice service; only the item's
                // link to the approved order matters for the delete check.
                var nota = new NotaFiscalDeFornecedorEntity { NumeroNotaFiscal = 9100, DataDeEmissao = DateTime.Today, DataDeEntrada = DateTime.Today, IdEmpresa = 1, IdFornecedor = banco.Fornecedor, IdTipoDeEntrada = 1 };
                db.GetTable<NotaFiscalDeFornecedorEntity>().InsertOnSubmit(nota);
                db.SubmitChanges();
                db.GetTable<ItemDeNotaFiscalDeFornecedorEntity>().InsertOnSubmit(new ItemDeNotaFiscalDeFornecedorEntity { IdNota = nota.Id, IdOrdemDeCompra = aprovada.Id, Quantidade = 30 });
                db.SubmitChanges();
                return 0;
            });
            // The message lists the numbers of the delivering invoices, here the single invoice
            // 9100.
            Assert.Equal($"A ordem de compra {aprovada.Id} é entregue pelas notas fiscais 9100!",
                         Assert.Throws<Exception>(() => NaSessao(r => { r.OrdensDeCompras.ExcluiOrdem(aprovada.Id); r.SubmitChanges(); return 0; })).Message);
            NaSessao(r => { r.OrdensDeCompras.ExcluiOrdem(pendente.Id); r.SubmitChanges(); return 0; });
            Assert.Null(NaSessao(r => r.OrdensDeCompras.Consulta(pendente.Id)));
            // The origin rows of the 50-unit item are deleted along with the order.
            Assert.Empty(NaSessao(r => WorkingUnit.GetDb().GetTable<ItemDeOrdemDeCompraOrigemEntity>().Where(o => o.Quantidade == 50).ToList()));
            // Deleting the same id a second time finds nothing and is refused.
            Assert.Equal("Ordem não encontrada!", Assert.Throws<Exception>(() => NaSessao(r => { r.OrdensDeCompras.ExcluiOrdem(pendente.Id); return 0; })).Message);
        }

        [Fact]
        public void ordens_consultadas_e_listadas_com_o_que_as_notas_entregaram()
        {
            var dto = Ordem(banco.Fornecedor, 10, false);
            // This date puts the order alone in the period listed below, and the type marks it as
            // an agricultural-services order.
            dto.Data = new DateTime(2024, 2, 10); dto.TipoDeOrdem = OrdensDeComprasReader.ServicosAgricolas;
            // A second item of 8 × 150 = 1200, so the order totals 3000 + 1200 = 4200.
            dto.Itens.Add(new OrdemDeCompraDTO.ItemDTO { IdItem = banco.Adubo, Quantidade = 8, ValorUnitario = 150m });
            var ordem = Salva(dto);
            NaSessao(r =>
            {
                var o = r.OrdensDeCompras.Consulta(ordem.Id);
                // Approved by setting the situation directly, which the service then reports as
                // situation 2.
                o.Situacao = (int)Domain.Administracao.Enumeradores.OrdemDeCompraSituacao.Aprovada;
                r.OrdensDeCompras.Salva(o);
                var db = WorkingUnit.GetDb();
                var nota = new NotaFiscalDeFornecedorEntity { NumeroNotaFiscal = 9200, SerieNotaFiscal = "1", DataDeEmissao = new DateTime(2024, 2, 20), DataDeEntrada = new DateTime(2024, 2, 21), IdEmpresa = 1, IdFornecedor = banco.Fornecedor, IdTipoDeEntrada = 1 };
                db.GetTable<NotaFiscalDeFornecedorEntity>().InsertOnSubmit(nota);
                db.SubmitChanges();
                // The seed is delivered in full, the fertiliser in part (5 of 8).
                db.GetTable<ItemDeNotaFiscalDeFornecedorEntity>().InsertAllOnSubmit(new[]
                {
                    new ItemDeNotaFiscalDeFornecedorEntity { IdNota = nota.Id, IdOrdemDeCompra = ordem.Id, IdItemDeOrdemDeCompra = ordem.Itens[0].Id, Quantidade = 10, ValorLiquido = 3000 },
                    new ItemDeNotaFiscalDeFornecedorEntity { IdNota = nota.Id, IdOrdemDeCompra = ordem.Id, IdItemDeOrdemDeCompra = ordem.Itens[1].Id, Quantidade = 5, ValorLiquido = 750 }
                });
                db.SubmitChanges();
                return 0;
            });

            var lida = dados<OrdemDeCompraDTO>(servico.ConsultaOrdemDeCompra(banco.Sessao, ordem.Id.ToString()));
            Assert.Equal((4200m, 2), (lida.ValorLiquido, lida.Situacao));
            // Delivered quantities come from the invoice items linked to each order item: 10 for
            // the seed and 5 for the fertiliser.
            Assert.Equal(new[] { 10m, 5m }, lida.Itens.Select(i => i.QuantidadeEntregue));
            Assert.Null(dados<OrdemDeCompraDTO>(servico.ConsultaOrdemDeCompra(banco.Sessao, "9999")));
            Assert.Equal(ordem.Id, dados<OrdemDeCompraDTO>(servico.ConsultaUltimaOrdemDeCompraDaEmpresa(banco.Sessao, "1")).IdOrdem);
            // Dates travel as yyyy-MM-dd strings, and only this order falls within the period.
            var doPeriodo = dados<List<OrdensDeComprasDTO.Ordem>>(servico.ListaOrdensDeComprasDoPeriodo(banco.Sessao, "2024-02-01", "2024-02-29")).Single();
            Assert.Equal((ordem.Id, "AGROPECUÁRIA BOA SAFRA", 4200m), (doPeriodo.Id, doPeriodo.NomeDoFornecedor, doPeriodo.ValorLiquido));
            Assert.Contains(ordem.Id, dados<List<OrdensDeComprasDTO.Ordem>>(servico.ListaItensDeOrdensDeComprasDoFornecedor(banco.Sessao, banco.Fornecedor.ToString())).Select(o => o.Id));
            // Only this order in the shared database carries the agricultural-services type.
            Assert.Equal(new[] { ordem.Id }, dados<List<OrdensDeComprasDTO.Ordem>>(servico.ListaOrdensDeComprasDeServicosAgricolas(banco.Sessao)).Select(o => o.Id));

            // What is still to receive: only the fertiliser, 3 left; its deliveries list the invoice.
            Assert.Contains(ordem.Id, dados<List<OrdensDeComprasDTO.Ordem>>(servico.ListaOrdensDeCompraComSaldoAReceber(banco.Sessao, banco.Fornecedor.ToString(), "1")).Select(o => o.Id));
            // Company 2 has no order from this supplier with anything left to receive.
            Assert.Empty(dados<List<OrdensDeComprasDTO.Ordem>>(servico.ListaOrdensDeCompraComSaldoAReceber(banco.Sessao, banco.Fornecedor.ToString(), "2")));
            // Filtering by the fertiliser leaves its single order item, with a balance of 8 − 5 =
            // 3.
            var aVincular = dados<List<OrdensDeComprasDTO.Item>>(servico.ListaItensDeOrdensDeComprasComSaldoAReceber(banco.Sessao, banco.Fornecedor.ToString(), banco.Adubo.ToString(), null)).Single();
            Assert.Equal((ordem.Itens[1].Id, 3m), (aVincular.IdItemDeOrdemDeCompra, aVincular.SaldoAReceber));
            // The one delivery of that item is invoice 9200, with 5 units received on its entry
            // date.
            var entrega = dados<List<OrdensDeComprasDTO.Entrega>>(servico.ListaEntregasDeItemDeOrdem(banco.Sessao, ordem.Itens[1].Id.ToString())).Single();
            Assert.Equal((9200, 5m, new DateTime(2024, 2, 21)), (entrega.NumeroNotaFiscal, entrega.Quantidade, entrega.DataDeEntrada));
        }

        [Fact]
        public void medicao_alem_do_contratado_aguarda_aprovacao_e_medicao_integrada_a_nota_e_listada()
        {
            // SalvaMedicaoDeServico, its refusal thrown; the fixture's order contracts 101.
            Func<MedicaoDeServicoDTO, MedicaoDeServicoBO> salva = dto =>
            {
                var resposta = servico.SalvaMedicaoDeServico(banco.Sessao, corpo(dto));
                if (!resposta.IsSucesso)
                    throw new Exception(resposta.Mensagem);
                return NaSessao(r => r.MedicoesDeServicos.ConsultaMedicao(Newtonsoft.Json.JsonConvert.DeserializeObject<IdentificadorDTO>(resposta.Dados).Id));
            };
            // 60 of the 101 contracted fits within the order, so the measurement is not pending.
            var primeira = salva(new MedicaoDeServicoDTO { IdOrdemDeCompra = banco.Ordem, Data = new DateTime(2025, 7, 1), Quantidade = 60, Valor = 9000 });
            Assert.False(primeira.IsPendente);
            // 60 + 50 = 110 exceeds 101, so the measurement waits for approval and an approval row
            // is created with its id as origin.
            var segunda = salva(new MedicaoDeServicoDTO { IdOrdemDeCompra = banco.Ordem, Data = new DateTime(2025, 7, 15), Quantidade = 50, Valor = 7500 });
            Assert.True(segunda.IsPendente);
            Assert.Equal(7, NaSessao(r => WorkingUnit.GetDb().GetTable<AprovacaoEntity>().Single(a => a.IdOrigem == segunda.Id).CodigoDaOperacao));
            // Measured down to what is left, it no longer needs approval.
            Assert.False(salva(new MedicaoDeServicoDTO { Id = segunda.Id, IdOrdemDeCompra = banco.Ordem, Quantidade = 41, Valor = 6150, TimeStamp = segunda.TimeStamp }).IsPendente);
            // An unknown order id is refused with this message.
            Assert.Equal("Ordem de compra não encontrada!", Assert.Throws<Exception>(() => salva(new MedicaoDeServicoDTO { IdOrdemDeCompra = 9999, Quantidade = 1 })).Message);

            NaSessao(r =>
            {
                // Links the first measurement to invoice 321 through the integration table; this
                // link blocks its deletion below.
                WorkingUnit.GetDb().GetTable<IntegracaoDeNotaFiscalDeFornecedor>().InsertOnSubmit(new IntegracaoDeNotaFiscalDeFornecedor { IdNotaFiscal = 321, IdObjeto = primeira.Id, TipoDeIntegracao = MedicaoDeServicoReader.IntegracaoDeMedicao, Valor = 9000 });
                WorkingUnit.GetDb().SubmitChanges();
                return 0;
            });
            var medicoes = NaSessao(r => new MedicaoDeServicoReader().ListaMedicoes(new List<int> { primeira.Id, segunda.Id }));
            // The second measurement holds its updated 41 and has no invoice items.
            Assert.Equal(new[] { (60m, 1), (41m, 0) }, medicoes.Select(m => (m.Quantidade, m.ItensDeNotasFiscais.Count)));
            Assert.Null(dados<MedicaoDeServicoDTO>(servico.ConsultaMedicaoDeServico(banco.Sessao, "9999")));

            // One unknown id refuses the whole batch, so the second measurement is still there to
            // delete afterwards.
            Assert.Equal("Medição não encontrada!", servico.ExcluiMedicoes(banco.Sessao, corpo(new List<int> { segunda.Id, 9999 })).Mensagem);
            // The invoice link added above makes the first measurement undeletable.
            Assert.Equal("Operação não permitida para medições já associadas a notas fiscais de entrada!", servico.ExcluiMedicoes(banco.Sessao, corpo(new List<int> { primeira.Id })).Mensagem);
            Assert.True(servico.ExcluiMedicoes(banco.Sessao, corpo(new List<int> { segunda.Id })).IsSucesso);
            // Only the first measurement remains on the fixture's order.
            Assert.Single(NaSessao(r => r.MedicoesDeServicos.ListaMedicoesDaOrdem(banco.Ordem)));
        }
    }
}
