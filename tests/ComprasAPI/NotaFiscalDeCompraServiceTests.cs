/*
 * Exercises the purchase-invoice save path end to end and checks the stored rows afterwards. Each
 * save serialises a DTO to JSON and sends it through ComprasAPIService.SalvaNotaFiscalDeCompra
 * with the fixture's session. The database is then read directly through NoBanco, a separate
 * session-less unit of work that is always finalised, so the checks see only what the service
 * committed. All tests in the class share one BancoDeComprasFixture, so rows saved by one test
 * stay visible to the others, and each test uses its own invoice numbers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DataAccess.Context;
using DataAccess.Entity;
using DataTransfer.DTO;
using VeldeVik.localServices;
using Xunit;

namespace Tests.ComprasAPI
{
    /// <summary>
    /// NotaFiscalDeCompraService.SalvaNota (and the no-order purchase approval of the
    /// administration service) as SalvaNotaFiscalDeCompra calls it: session, transaction,
    /// save, audit, commit.
    /// </summary>
    public class NotaFiscalDeCompraServiceTests : IClassFixture<BancoDeComprasFixture>
    {
        /// <summary>
        /// Shared fixture that supplies the session, the supplier, the fertiliser item, and the
        /// purchase order with its two items used below. One instance serves every test in the
        /// class.
        /// </summary>
        private readonly BancoDeComprasFixture banco;

        public NotaFiscalDeCompraServiceTests(BancoDeComprasFixture banco)
        {
            this.banco = banco;
        }

        /// <summary>SalvaNotaFiscalDeCompra, its refusal thrown.</summary>
        private IdentificadorDTO Salva(NotaFiscalDeCompraDTO notaDTO)
        {
            // The DTO becomes a UTF-8 JSON MemoryStream, the body shape the service method takes
            // as a Stream.
            var resposta = new VeldeVik.services.ComprasAPIService().SalvaNotaFiscalDeCompra(banco.Sessao,
                new System.IO.MemoryStream(System.Text.Encoding.UTF8.GetBytes(Newtonsoft.Json.JsonConvert.SerializeObject(notaDTO))));
            // A failed response is turned into an exception carrying the service message, so tests
            // can use Assert.Throws and compare the text.
            if (!resposta.IsSucesso)
                throw new Exception(resposta.Mensagem);
            // Dados holds JSON, and only the saved invoice's identifier is taken from it.
            return Newtonsoft.Json.JsonConvert.DeserializeObject<IdentificadorDTO>(resposta.Dados);
        }

        /// <summary>
        /// Runs a read-only query outside the service session and returns its result, which is
        /// materialised inside the lambda before the unit of work is finalised.
        /// </summary>
        private T NoBanco<T>(Func<System.Data.Linq.DataContext, T> consulta)
        {
            try
            {
                // Binds the unit of work to the fixture's database by name rather than to the
                // service session.
                WorkingUnit.InitWithoutSession(BancoDeComprasFixture.Banco);
                return consulta(WorkingUnit.GetDb());
            }
            finally
            {
                // Runs in finally, so a failing query still releases the unit of work before the
                // next call initialises another.
                WorkingUnit.FinalizeWork();
            }
        }

        /// <summary>
        /// Builds a minimal invoice whose ValorLiquido is the sum of its items. For the first test
        /// that is 9000 + 800 = 9800. Referenced notes and retentions start as empty lists so tests
        /// can add to them.
        /// </summary>
        private NotaFiscalDeCompraDTO Nota(int numero, params NotaFiscalDeCompraDTO.ItemDTO[] itens)
        {
            return new NotaFiscalDeCompraDTO
            {
                NumeroNotaFiscal = numero, SerieNotaFiscal = "1", DataDeEmissao = new DateTime(2025, 5, 10), DataDeEntrada = new DateTime(2025, 5, 12),
                IdFornecedor = banco.Fornecedor, IdTipoDeEntrada = 1, Empresa = new NotaFiscalDeCompraDTO.EmpresaDTO { Id = 1 }, ValorLiquido = itens.Sum(i => i.ValorLiquido),
                Itens = itens.ToList(), NotasReferenciadas = new List<NotaFiscalDeCompraDTO.NotaReferenciadaDTO>(),
                Retencoes = new NotaFiscalDeCompraDTO.RetencoesDeImpostosDTO { Itens = new List<NotaFiscalDeCompraDTO.RetencaoDTO>() }
            };
        }

        [Fact]
        public void nota_salva_com_itens_da_ordem_retencao_e_codigos_do_produto_depois_alterada()
        {
            // Tied to the fixture's order item: 60 × 150 = 9000, classified entirely (9000) to
            // account 5.
            var adubo = new NotaFiscalDeCompraDTO.ItemDTO { IdItem = banco.Adubo, IdOrdemDeCompra = banco.Ordem, IdItemDeOrdemDeCompra = banco.ItemDaOrdem, Quantidade = 60,
                                                            ValorUnitario = 150, ValorLiquido = 9000, CfopEntrada = "1101", CodigoNcmDoProduto = "31052000",
                                                            ClassificacaoContabil = new ClassificacaoContabilDTO { IdEmpresa = 1, Itens = new List<ClassificacaoContabilDTO.Item> { new ClassificacaoContabilDTO.Item { IdContaContabil = 5, Valor = 9000 } } } };
            // Has no stock item, only an order item. The check below shows it stored with no order
            // unit of measure, while the fertiliser line gets unit 7.
            var frete = new NotaFiscalDeCompraDTO.ItemDTO { IdOrdemDeCompra = banco.Ordem, IdItemDeOrdemDeCompra = banco.OutroItemDaOrdem, Quantidade = 1, ValorLiquido = 800 };
            var dto = Nota(5501, adubo, frete);
            dto.Retencoes.ValorTotal = 12m;
            dto.Retencoes.Itens.Add(new NotaFiscalDeCompraDTO.RetencaoDTO { NomeDoImposto = "INSS", Percentagem = 1.2m, Valor = 12m });
            dto.NotasReferenciadas.Add(new NotaFiscalDeCompraDTO.NotaReferenciadaDTO { IdNotaDeSaidaReferenciada = 77 });

            var id = Salva(dto).Id;
            Assert.True(id > 0);
            var itens = NoBanco(db => db.GetTable<ItemDeNotaFiscalDeFornecedorEntity>().Where(i => i.IdNota == id).OrderBy(i => i.Id).ToList());
            // Each item takes the order's currency and its order item's unit.
            Assert.Equal(new[] { (60m, (int?)1, (int?)7), (1m, (int?)1, (int?)null) }, itens.Select(i => (i.Quantidade, i.IdMoedaDaOrdemDeCompra, i.IdUnidadeDeMedidaDaOrdemDeCompra)));
            // The NCM code sent on the invoice item is written back onto the stock item itself.
            Assert.Equal("31052000", NoBanco(db => db.GetTable<ItemDeEstoqueEntity>().Cast<ItemDeEstoqueEntity>().Where(i => i.Id == banco.Adubo).First().CodigoNcm));
            Assert.Equal("INSS", NoBanco(db => db.GetTable<RetencaoDeNotaFiscalDeFornecedorEntity>().Single(r => r.IdNota == id).NomeDoImposto));
            // Exactly one audit row with action INCLUSÃO is logged against the new invoice id.
            Assert.Single(NoBanco(db => db.GetTable<TransacaoRealizadaEntity>().Where(t => t.IdOrigem == id && t.Acao == "INCLUSÃO").ToList()));

            // Read back through the repository and saved again: the freight item dropped, the adubo item updated in place.
            var lida = NoBanco(db => new Repositorio().NotasFiscaisDeCompra.ConsultaNota(id, null));
            Assert.Equal((5501, 2, 12m, 5), (lida.NumeroNotaFiscal, lida.Itens.Count, lida.Retencoes.ValorTotal, lida.Itens[0].ClassificacaoContabil.Itens.Single().IdContaContabil));
            // The stored Id and TimeStamp make the next save an update of the same invoice instead
            // of a new one.
            dto.Id = id; dto.TimeStamp = lida.TimeStamp;
            adubo.Id = lida.Itens[0].Id; adubo.TimeStamp = lida.Itens[0].TimeStamp; adubo.Quantidade = 55;
            dto.Itens.Remove(frete);
            dto.NotasReferenciadas.Clear();
            // The same id comes back, so the second save updated the invoice rather than inserting
            // another.
            Assert.Equal(id, Salva(dto).Id);
            // A single row remains, keeping the fertiliser item's id with quantity 55. The update
            // happened in place and the freight row was deleted.
            Assert.Equal((adubo.Id, 55m), NoBanco(db => db.GetTable<ItemDeNotaFiscalDeFornecedorEntity>().Where(i => i.IdNota == id).Select(i => new { i.Id, i.Quantidade }).ToList().Select(i => (i.Id, i.Quantidade)).Single()));
            // Clearing NotasReferenciadas in the DTO also removes the stored reference rows.
            Assert.Empty(NoBanco(db => db.GetTable<NotaReferenciadaDeNotaFiscalDeFornecedorEntity>().Where(r => r.IdNota == id).ToList()));
            // Found again by supplier, number and series, and in a list by ids.
            Assert.Equal(id, NoBanco(db => new Repositorio().NotasFiscaisDeCompra.ConsultaNota(null, banco.Fornecedor, 5501, "1")).Id);
            // Series 2 finds nothing, so the lookup matches on series as well as number.
            Assert.Null(NoBanco(db => new Repositorio().NotasFiscaisDeCompra.ConsultaNota(null, banco.Fornecedor, 5501, "2")));
            // The unknown id 9999 in the list is skipped, not refused; only the saved invoice
            // comes back.
            Assert.Equal(55m, NoBanco(db => new Repositorio().NotasFiscaisDeCompra.ListaNotas(new[] { id, 9999 })).Single().Itens.Single().Quantidade);
        }

        [Fact]
        public void nota_desconhecida_ou_com_item_fora_das_ordens_e_recusada_sem_gravar()
        {
            // A non-zero Id asks for an update, and 9999 has no stored invoice, so the save is
            // refused with this message.
            Assert.Equal("Nota fiscal de entrada não encontrada!", Assert.Throws<Exception>(() => Salva(new NotaFiscalDeCompraDTO { Id = 9999 })).Message);

            var foraDaOrdem = new NotaFiscalDeCompraDTO.ItemDTO { IdOrdemDeCompra = banco.Ordem, IdItemDeOrdemDeCompra = 4242, Quantidade = 1, ValorLiquido = 10 };
            // Order item 4242 is not among the items of the order named on the line, so the save
            // is refused.
            Assert.Equal("Item 4242 não encontrado nas ordens de compra da nota!", Assert.Throws<Exception>(() => Salva(Nota(6601, foraDaOrdem))).Message);
            // No invoice with number 6601 was kept, so the refusal left no header row either.
            Assert.Empty(NoBanco(db => db.GetTable<NotaFiscalDeFornecedorEntity>().Where(n => n.NumeroNotaFiscal == 6601).ToList()));
        }

        [Fact]
        public void pasta_dos_xmls_de_notas_criada_uma_vez_com_acesso_do_usuario()
        {
            // As ConsultaParametrosParaArquivamentoDeNotas does: the seeded parameter (0) gets a folder once.
            Func<string> pastaDosXmls = () =>
            {
                // Mirrors the service's folder setup inside its own session and transaction,
                // finalised in finally.
                try
                {
                    WorkingUnit.Init(banco.Sessao);
                    WorkingUnit.StartTransaction();
                    var repositorio = new Repositorio();
                    // Starts at 0 in the seeded database, and 0 is taken as meaning no folder has
                    // been created yet.
                    var idPasta = repositorio.ParametrosDeSistema.ConsultaParametro("ID_PASTA_ANEXOS");
                    // Falls back to the current repository when the parameter comes back without
                    // one.
                    idPasta.Repositorio = idPasta.Repositorio ?? repositorio;
                    if (idPasta.ValorAsInt == 0)
                    {
                        var pasta = new Domain.Administracao.PastaBO { Nome = "Notas Fiscais de Entrada" };
                        // The new folder authorises the user behind the current session.
                        pasta.AdicionaPermissao(new Domain.Administracao.PastaBO.PermissaoBO { Autorizado = true, IdUsuario = repositorio.Usuarios.ConsultaUsuarioDaSessao().Id });
                        repositorio.Pastas.Salva(pasta);
                        // Changes are submitted before pasta.Id is copied into the parameter
                        // value, then the parameter is saved and submitted in a second step.
                        repositorio.SubmitChanges();
                        idPasta.Valor = pasta.Id.ToString();
                        repositorio.ParametrosDeSistema.SalvaParametro(idPasta);
                        repositorio.SubmitChanges();
                    }
                    WorkingUnit.CommitTransaction();
                    return idPasta.Valor;
                }
                finally
                {
                    WorkingUnit.FinalizeWork();
                }
            };
            var id = pastaDosXmls();
            // The second call finds the parameter non-zero and returns the same id without
            // creating another folder.
            Assert.Equal(id, pastaDosXmls());
            Assert.Equal(("Notas Fiscais de Entrada", 1, true), NoBanco(db =>
            {
                // Single also proves that two calls left exactly one folder in the table.
                var pasta = db.GetTable<PastaEntity>().Single();
                var permissao = db.GetTable<PermissaoDePastaEntity>().Single(p => p.IdPasta == pasta.Id);
                return (pasta.Nome, permissao.IdUsuario, permissao.Autorizado);
            }));
            Assert.Equal(id, NoBanco(db => db.GetTable<PastaEntity>().Single().Id.ToString()));
        }
    }
}
