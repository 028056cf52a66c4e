/*
 * Tests ComprasAPIService's purchase queries against the database in the shared fixture: supplier
 * invoice lists and searches, requisition versions, invoice integrations with payables, supplier
 * equivalences and fleet purchases. Rows are written straight through WorkingUnit inside NaSessao,
 * which opens the unit of work on the fixture's session and always closes it. The service calls
 * then take that same session and return an ApiResponseDTO, which dados decodes. Request bodies
 * are JSON streams built by corpo, and Nota is the shared builder of invoices with one item each.
 * The fixture instance is shared by every test of the class, so rows one test inserts stay for the
 * others; each test uses its own dates and numbers so its listings do not pick them up.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DataAccess.Context;
using DataAccess.Entity;
using DataAccess.Reader;
using DataTransfer.DTO;
using DataTransfer.Requests;
using Domain.Compras;
using Domain.entity;
using Newtonsoft.Json;
using VeldeVik.services;
using Xunit;

namespace Tests.ComprasAPI
{
    /// <summary>
    /// The supplier invoice lists, the requisition versions, the supplier equivalences
    /// and the fleet purchases through ComprasAPIService.
    /// </summary>
    public class ComprasConsultasTests : IClassFixture<BancoDeComprasFixture>
    {
        /// <summary>
        /// One fixture instance for the whole class, supplying the session and the ids of the
        /// company, supplier, item, storage location and order that the rows below refer to.
        /// </summary>
        private readonly BancoDeComprasFixture banco;

        public ComprasConsultasTests(BancoDeComprasFixture banco)
        {
            this.banco = banco;
        }

        /// <summary>
        /// The service under test, called directly with the fixture's session as its first
        /// argument.
        /// </summary>
        private readonly ComprasAPIService servico = new ComprasAPIService();

        /// <summary>
        /// Serializes the request with Json.NET into a UTF-8 stream that starts at position zero,
        /// which is the form the service reads request bodies in.
        /// </summary>
        private static System.IO.Stream corpo(object conteudo) => new System.IO.MemoryStream(System.Text.Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(conteudo)));

        /// <summary>
        /// Fails the test with the service's own message when the call was refused, then
        /// deserializes the JSON payload into the expected DTO.
        /// </summary>
        private static T dados<T>(ApiResponseDTO resposta)
        {
            Assert.True(resposta.IsSucesso, resposta.Mensagem);
            return JsonConvert.DeserializeObject<T>(resposta.Dados);
        }

        /// <summary>
        /// Every direct read or write of the database goes through here; the finally closes the
        /// unit of work even when the query throws, so the next call can open it again.
        /// </summary>
        private T NaSessao<T>(Func<T> consulta)
        {
            try
            {
                WorkingUnit.Init(banco.Sessao);
                return consulta();
            }
            finally
            {
                WorkingUnit.FinalizeWork();
            }
        }

        /// <summary>
        /// Inserts one invoice of the fixture's supplier with one item of the fixture's input, and
        /// returns its id. The item's storage location, order and order number are set only when
        /// idLocal is given, and the order number is "P-" plus the invoice number. A payable
        /// integration worth integrado is added only when integrado is above zero.
        /// </summary>
        private int Nota(int numero, DateTime entrada, decimal valor, decimal integrado, int? idEmpresa = null, int tipo = 1, int? idNotaMae = null, int? idLocal = null)
        {
            return NaSessao(() =>
            {
                var db = WorkingUnit.GetDb();
                var nota = new NotaFiscalDeFornecedorEntity { NumeroNotaFiscal = numero, SerieNotaFiscal = "1", DataDeEmissao = entrada, DataDeEntrada = entrada, IdEmpresa = idEmpresa ?? banco.Empresa,
                                                              IdFornecedor = banco.Fornecedor, IdTipoDeEntrada = tipo, IdNotaMae = idNotaMae, ValorLiquido = valor, ValorTotalDosProdutos = valor };
                db.GetTable<NotaFiscalDeFornecedorEntity>().InsertOnSubmit(nota);
                // The first submit produces the invoice's generated Id, which the item's IdNota
                // needs before the item can be inserted.
                db.SubmitChanges();
                db.GetTable<ItemDeNotaFiscalDeFornecedorEntity>().InsertOnSubmit(new ItemDeNotaFiscalDeFornecedorEntity { IdNota = nota.Id, IdItem = banco.Adubo, Quantidade = 1, ValorLiquido = valor,
                                                                                                                         IdLocalDeArmazenagem = idLocal, IdOrdemDeCompra = idLocal == null ? (int?)null : banco.Ordem, NumeroDoPedido = idLocal == null ? null : "P-" + numero });
                if (integrado > 0)
                    db.GetTable<IntegracaoDeNotaFiscalDeFornecedor>().InsertOnSubmit(new IntegracaoDeNotaFiscalDeFornecedor { IdNotaFiscal = nota.Id, IdObjeto = 1, TipoDeIntegracao = "CONTA A PAGAR", Valor = integrado });
                db.SubmitChanges();
                return nota.Id;
            });
        }

        [Fact]
        public void notas_de_entrada_listadas_por_periodo_lancamento_em_contas_a_pagar_busca_e_cupons_nao_acobertados()
        {
            // The three invoices only differ in how much of each went to payables. 7001 is
            // integrated in full (1000 of 1000). 7002 is short by one cent (499.99 of 500). 7003
            // has no integration and belongs to the fixture's other company.
            var lancada = Nota(7001, new DateTime(2024, 3, 5), 1000m, 1000m, idLocal: banco.Deposito);
            var parcial = Nota(7002, new DateTime(2024, 3, 20), 500m, 499.99m);
            Nota(7003, new DateTime(2024, 3, 21), 300m, 0m, idEmpresa: banco.OutraEmpresa);

            // The two flags go to the service as "S"/"N": whether to include invoices already
            // posted to payables and whether to include those not posted.
            Func<bool, bool, List<int>> lista = (lancadas, naoLancadas) => dados<NotasFiscaisDeEntradaDTO>(servico.ListaNotasFiscaisDeEntrada(banco.Sessao, "2024-03-01", "2024-03-31",
                lancadas ? "S" : "N", naoLancadas ? "S" : "N")).Notas.Select(n => n.NumeroNotaFiscal).ToList();
            Assert.Equal(new[] { 7001 }, lista(true, false));
            // The one-cent gap is enough for 7002 to count as not posted. 7003 appears in none of
            // the four lists.
            Assert.Equal(new[] { 7002 }, lista(false, true));
            Assert.Equal(new[] { 7001, 7002 }, lista(true, true));
            Assert.Empty(lista(false, false));

            // The period is narrowed to the first ten days so that only 7001, with its storage
            // location and order, is returned.
            var notas = dados<NotasFiscaisDeEntradaDTO>(servico.ListaNotasFiscaisDeEntrada(banco.Sessao, "2024-03-01", "2024-03-10", "S", "S"));
            var nota = notas.Notas.Single();
            Assert.Equal((lancada, "FAZENDA SÃO JOÃO", "AGROPECUÁRIA BOA SAFRA", 1000m), (nota.Id, nota.Empresa.Nome, nota.Fornecedor.Nome, nota.ValorContasAPagar));
            // These two values come from the item that Nota created with idLocal: the fixture's
            // order and the order number "P-7001".
            Assert.Equal((banco.Ordem, "P-7001"), (nota.NumerosDasOrdensDeCompra.Single(), nota.NumerosDosPedidos.Single()));
            // Only the storage locations the notes' items enter are sent.
            Assert.Equal(new[] { "DEPÓSITO DE INSUMOS" }, notas.LocaisDeArmazenagem.Values.Select(l => l.Nome));

            // Searches by a field code and text sent in the body, with no period, returning
            // invoice ids in the order the service gives them.
            Func<string, string, List<int>> busca = (campo, conteudo) => dados<NotasFiscaisDeEntradaDTO>(servico.ListaNotasFiscaisDeEntradaContendo(banco.Sessao,
                corpo(new ArgumentosParaBuscaDTO { Campo = campo, Conteudo = conteudo }))).Notas.Select(n => n.Id).ToList();
            Assert.Equal(new[] { parcial }, busca(Constants.Constants.CamposDeBuscaDeNotasFiscaisDeFornecedores.NumeroDaNotaFiscal, "7002"));
            // A lower-case fragment of the supplier name matches, and so does the CNPJ prefix
            // typed with punctuation. 7003 has the same supplier but is never returned. These
            // searches must run before the receipt invoices below are created, because those share
            // the supplier and would join the expected lists.
            Assert.Equal(new[] { lancada, parcial }, busca(Constants.Constants.CamposDeBuscaDeNotasFiscaisDeFornecedores.NomeDoFornecedor, "boa safra"));
            Assert.Equal(new[] { lancada, parcial }, busca(Constants.Constants.CamposDeBuscaDeNotasFiscaisDeFornecedores.CNPJDoFornecedor, "11.222.333/0001"));
            Assert.Equal(new[] { lancada }, busca(Constants.Constants.CamposDeBuscaDeNotasFiscaisDeFornecedores.NumeroDaOS, "P-7001"));

            // Fiscal receipts (CF-e) bought before the invoice: those up to the date and not yet covered, plus those the invoice covers.
            var cfe = Constants.VO.TipoDeEntradaVO.CompraComCFePosteriorEmissaoDeNF.Id;
            // The covering invoice is dated at the end of the month; 7101 and 7102 precede it, and
            // 7103 is dated after it.
            var cobertura = Nota(7100, new DateTime(2024, 4, 30), 90m, 0m, tipo: Constants.VO.TipoDeEntradaVO.AcobertamentoDeCF.Id);
            var livre = Nota(7101, new DateTime(2024, 4, 2), 40m, 0m, tipo: cfe);
            var coberto = Nota(7102, new DateTime(2024, 4, 3), 50m, 0m, tipo: cfe, idNotaMae: cobertura);
            Nota(7103, new DateTime(2024, 5, 2), 60m, 0m, tipo: cfe);
            // Company, supplier, cut-off date and the id of the covering invoice all travel as
            // strings. 7103 is dated after the cut-off and is left out.
            var cupons = dados<NotasFiscaisDeEntradaDTO>(servico.ListaCuponsFiscaisNaoAcobertados(banco.Sessao, banco.Empresa.ToString(), banco.Fornecedor.ToString(), "2024-04-30", cobertura.ToString()));
            Assert.Equal(new[] { livre, coberto }, cupons.Notas.Select(n => n.Id));
        }

        [Fact]
        public void versoes_da_requisicao_guardam_cada_gravacao()
        {
            var dto = new RequisicaoDeCompraDTO { IdEmpresa = banco.Empresa, Data = new DateTime(2025, 2, 3), Observacoes = "PLANTIO",
                                                  Itens = { new RequisicaoDeCompraDTO.ItemDTO { IdItemDeEstoque = banco.Adubo, Quantidade = 40 } } };
            // Saves the DTO and returns the highest version number from 1 to 3 that the version
            // query returns data for. A missing version comes back successful with null data, as
            // the last assertion shows. Last throws if none of the three exists.
            Func<RequisicaoDeCompraDTO, int> salva = requisicaoDTO =>
            {
                var id = dados<IdentificadorDTO>(servico.SalvaRequisicaoDeCompra(banco.Sessao, corpo(requisicaoDTO))).Id;
                return Enumerable.Range(1, 3).Last(n => dados<RequisicaoDeCompraDTO>(servico.ConsultaVersaoDeRequisicaoDeCompra(banco.Sessao, id.ToString(), n.ToString())) != null);
            };
            Assert.Equal(1, salva(dto));
            // The requisition is found by its unique observation text.
            var id = NaSessao(() => WorkingUnit.GetDb().GetTable<RequisicaoDeCompraEntity>().Single(r => r.Observacoes == "PLANTIO").Id);
            var primeira = dados<RequisicaoDeCompraDTO>(servico.ConsultaVersaoDeRequisicaoDeCompra(banco.Sessao, id.ToString(), "1"));
            Assert.Equal((1, 40m, "Aguardando solicitação de pré-aprovação"), (primeira.NumeroDaVersao, primeira.Itens[0].Quantidade, primeira.SituacaoDaRequisicao));
            // The second save starts from version 1 as read back, so the DTO carries the ids of
            // the requisition and its item and is saved as a new version of the same record.
            dto = dados<RequisicaoDeCompraDTO>(servico.ConsultaVersaoDeRequisicaoDeCompra(banco.Sessao, id.ToString(), "1"));
            dto.Itens[0].Quantidade = 55; dto.Observacoes = "PLANTIO TARDIO";
            Assert.Equal(2, salva(dto));

            var segunda = dados<RequisicaoDeCompraDTO>(servico.ConsultaVersaoDeRequisicaoDeCompra(banco.Sessao, id.ToString(), "2"));
            // The item keeps the id it had in version 1 while its quantity changes from 40 to 55.
            Assert.Equal((id, "PLANTIO TARDIO", 55m, primeira.Itens[0].Id), (segunda.Id, segunda.Observacoes, segunda.Itens.Single().Quantidade, segunda.Itens[0].Id));
            // Version 1 still reads 40 after the change, so each save keeps its own copy of the
            // items.
            Assert.Equal(40m, dados<RequisicaoDeCompraDTO>(servico.ConsultaVersaoDeRequisicaoDeCompra(banco.Sessao, id.ToString(), "1")).Itens.Single().Quantidade);
            Assert.Null(dados<RequisicaoDeCompraDTO>(servico.ConsultaVersaoDeRequisicaoDeCompra(banco.Sessao, id.ToString(), "3")));
        }

        [Fact]
        public void integracoes_da_nota_com_contas_a_pagar_listadas_por_conta_e_excluidas()
        {
            // Three integrations point at payable 40. Two are payables for invoices 501 and 502,
            // and one is an advance write-off on 502. The invoice ids are bare numbers with no
            // invoice rows behind them.
            var ids = NaSessao(() =>
            {
                var db = WorkingUnit.GetDb();
                var integracoes = new[]
                {
                    new IntegracaoDeNotaFiscalDeFornecedor { IdNotaFiscal = 501, IdObjeto = 40, TipoDeIntegracao = "CONTA A PAGAR", Valor = 100 },
                    new IntegracaoDeNotaFiscalDeFornecedor { IdNotaFiscal = 502, IdObjeto = 40, TipoDeIntegracao = "CONTA A PAGAR", Valor = 50 },
                    new IntegracaoDeNotaFiscalDeFornecedor { IdNotaFiscal = 502, IdObjeto = 40, TipoDeIntegracao = "BAIXA DE ADIANTAMENTO", Valor = 20 }
                };
                db.GetTable<IntegracaoDeNotaFiscalDeFornecedor>().InsertAllOnSubmit(integracoes);
                db.SubmitChanges();
                // The generated ids are read after SubmitChanges, in the order of the array.
                return integracoes.Select(i => i.Id).ToList();
            });
            // As ExcluiIntegracaoDeNotaFiscalDeEntrada reads them: the payable is shared by two invoices.
            Assert.Equal(new[] { 501, 502 }, NaSessao(() => new Repositorio().IntegracoesDeNotasFiscaisDeFornecedores.ListaIntegracoesDaContaAPagar(40)).Select(i => i.IdNotaFiscal));
            // The write-off row is still found by id even though the payable listing above leaves
            // it out; had it been listed, the ids would read 501, 502, 502.
            Assert.Equal("BAIXA DE ADIANTAMENTO", NaSessao(() => new Repositorio().IntegracoesDeNotasFiscaisDeFornecedores.ConsultaIntegracao(ids[2])).TipoDeIntegracao);
            // The deletion reaches the database only through the repository's SubmitChanges. The
            // lambda returns 0 only because NaSessao needs a result.
            NaSessao(() => { var r = new Repositorio(); r.IntegracoesDeNotasFiscaisDeFornecedores.ExcluiIntegracao(ids[0]); r.SubmitChanges(); return 0; });
            Assert.Null(NaSessao(() => new Repositorio().IntegracoesDeNotasFiscaisDeFornecedores.ConsultaIntegracao(ids[0])));
            // Deleting the id again, now that its row is gone, throws with this message.
            Assert.Equal("Integração não encontrada!", Assert.Throws<Exception>(() => NaSessao(() => { new Repositorio().IntegracoesDeNotasFiscaisDeFornecedores.ExcluiIntegracao(ids[0]); return 0; })).Message);
        }

        [Fact]
        public void equivalencias_do_fornecedor_pelos_codigos_da_classe()
        {
            NaSessao(() =>
            {
                var db = WorkingUnit.GetDb();
                // The four rows each differ from the request on purpose: NPK-10 under the
                // requested supplier and class is the match, UREIA was not asked for, the third is
                // in another class, and the fourth belongs to another supplier.
                db.GetTable<EquivalenciaFornecedorEntity>().InsertAllOnSubmit(new[]
                {
                    new EquivalenciaFornecedorEntity { IdFornecedor = banco.Fornecedor, Classe = "ITEM DE ESTOQUE", Valor = "NPK-10", IdEquivalente = banco.Adubo },
                    new EquivalenciaFornecedorEntity { IdFornecedor = banco.Fornecedor, Classe = "ITEM DE ESTOQUE", Valor = "UREIA", IdEquivalente = 77 },
                    new EquivalenciaFornecedorEntity { IdFornecedor = banco.Fornecedor, Classe = "UNIDADE DE MEDIDA", Valor = "NPK-10", IdEquivalente = 7 },
                    new EquivalenciaFornecedorEntity { IdFornecedor = banco.Fornecedor + 1, Classe = "ITEM DE ESTOQUE", Valor = "NPK-10", IdEquivalente = 99 }
                });
                db.SubmitChanges();
                return 0;
            });
            // Two codes are asked for. SEM-CODIGO has no row and simply produces no entry instead
            // of an error.
            var equivalencias = dados<List<EquivalenciaFornecedorDTO>>(servico.ListaEquivalenciasDeFornecedorPorClasseEValor(banco.Sessao,
                corpo(new EquivalenciasDeFornecedorPorClasseEValorRequest { IdFornecedor = banco.Fornecedor, Classe = "ITEM DE ESTOQUE", Valores = { "NPK-10", "SEM-CODIGO" } })));
            Assert.Equal(("NPK-10", banco.Adubo), equivalencias.Select(e => (e.Valor, e.IdEquivalente)).Single());
        }

        [Fact]
        public void compras_frotas_do_periodo_sao_os_itens_de_notas_para_bens_da_frota()
        {
            // A separate supplier is created so that its name in the result identifies these
            // invoices.
            var oficina = NaSessao(() =>
            {
                var fornecedor = new ClienteFornecedorEntity { Nome = "OFICINA DIESEL", Cnpj = "33444555000166", IsFornecedor = true, Ativo = true };
                WorkingUnit.GetDb().GetTable<ClienteFornecedorEntity>().InsertOnSubmit(fornecedor);
                WorkingUnit.GetDb().SubmitChanges();
                return fornecedor.Id;
            });
            // Builds an invoice of that supplier with one item. The fleet code ("TR-0" plus the
            // asset id) and the asset description are filled only when an asset id is given. Every
            // item has the same hour-meter reading and value.
            Func<int, DateTime, int?, int> nota = (numero, entrada, idBem) => NaSessao(() =>
            {
                var db = WorkingUnit.GetDb();
                var entity = new NotaFiscalDeFornecedorEntity { NumeroNotaFiscal = numero, SerieNotaFiscal = "2", DataDeEmissao = entrada, DataDeEntrada = entrada, IdEmpresa = banco.Empresa,
                                                                IdFornecedor = oficina, IdTipoDeEntrada = 1, ValorLiquido = 350m };
                db.GetTable<NotaFiscalDeFornecedorEntity>().InsertOnSubmit(entity);
                db.SubmitChanges();
                db.GetTable<ItemDeNotaFiscalDeFornecedorEntity>().InsertOnSubmit(new ItemDeNotaFiscalDeFornecedorEntity { IdNota = entity.Id, IdItem = banco.Adubo, Quantidade = 2, ValorLiquido = 350m,
                                                                                                                           IdItemDeImobilizado = idBem, CodigoDeFrota = idBem == null ? null : "TR-0" + idBem,
                                                                                                                           DescricaoDeItemDeImobilizado = idBem == null ? null : "TRATOR", LeituraHorimetro = 1520.5m });
                db.SubmitChanges();
                return entity.Id;
            });
            // 8001 is entered in the afternoon of the period's last day, 8002 inside the period
            // but with no fleet asset, and 8003 the day after the period.
            var doTrator = nota(8001, new DateTime(2023, 6, 30, 15, 0, 0), 4);
            nota(8002, new DateTime(2023, 6, 12), null);
            nota(8003, new DateTime(2023, 7, 1), 4);

            // Only 8001 is returned. The final day counts even past midnight, 8002 has no asset
            // and 8003 falls outside the period. The code is "TR-0" plus 4.
            var compras = dados<List<CompraFrotasDTO>>(servico.ListaComprasFrotas(banco.Sessao, "2023-06-01", "2023-06-30"));
            var compra = compras.Single();
            Assert.Equal((doTrator, "TR-04", "ADUBO NPK", "OFICINA DIESEL", 1520.5m, 350m),
                         (compra.IdNota, compra.CodigoDeFrota, compra.NomeDoItemDeEstoque, compra.NomeDoFornecedor, compra.LeituraHorimetro, compra.ValorLiquido));
        }
    }
}
