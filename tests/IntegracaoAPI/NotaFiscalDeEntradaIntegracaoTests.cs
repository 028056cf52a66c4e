/*
 * Tests that call the invoice integration service directly, without HTTP, against rows written in
 * a database transaction. Each test sets up WorkingUnit without a session, starts the transaction,
 * and writes the catalogue rows with GravaCadastros. It builds a valid invoice with Nota and
 * changes only the fields it exercises. GravaCadastros and the assertions share the same
 * WorkingUnit.GetDb() context, while each service call gets a fresh Repositorio. FinalizeWork runs
 * in finally, so the transaction is closed even when an assertion fails.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DataAccess.Context;
using DataAccess.Entity;
using DataTransfer.DTO;
using Domain.entity;
using VeldeVik.localServices;
using Xunit;
using NotaDTO = DataTransfer.DTO.NotaFiscalDeEntradaIntegracaoRequestDTO;

namespace Tests.IntegracaoAPI
{
    /// <summary>
    /// NotaFiscalDeEntradaIntegracaoService as SalvaNotaFiscalDeEntrada runs it: a new
    /// Repositorio per request, ValidaNota, then SalvaNota; inside a transaction of
    /// TESTE_INTEGRACAO_API that is never committed.
    /// </summary>
    [Collection("IntegracaoAPI")]
    public class NotaFiscalDeEntradaIntegracaoTests
    {
        /// <summary>
        /// Carries the generated ids of the rows GravaCadastros writes, so Nota and the assertions
        /// can refer to them.
        /// </summary>
        private class Linhas
        {
            public int Empresa, Fornecedor, Ano, Unidade, Adubo, Despesa, Desconto, Centro, Deposito, Ordem, ItemDaOrdem;
        }

        /// <summary>The rows a note names, written in the open transaction.</summary>
        private static Linhas GravaCadastros()
        {
            var db = WorkingUnit.GetDb();
            db.IdUsuario = 1;
            // Rows are queued on the table for their runtime type and written by one
            // SubmitChanges, after which their ids can be read.
            Action<BasicEntity[]> grava = linhas =>
            {
                foreach (var linha in linhas)
                    db.GetTable(linha.GetType()).InsertOnSubmit(linha);
                db.SubmitChanges();
            };
            var empresa = new EmpresaEntity { Nome = "AGRO NF", RazaoSocial = "AGRO NF LTDA", Ativa = true };
            var fornecedor = new ClienteFornecedorEntity { Nome = "ADUBOS DO SUL", IsFornecedor = true, Ativo = true };
            var ano = new AnoAgricolaEntity { AnoFormatado = "2024/2025", DataInicial = new DateTime(2024, 7, 1), DataFinal = new DateTime(2025, 6, 30) };
            var unidade = new UnidadeDeMedidaEntity { Abreviatura = "SC", Nome = "SACO", IsAtiva = true, Multiplo = 1 };
            var despesa = new ContaContabilEntity { Nome = "INSUMOS", CodigoReduzido = 3301, Grau = 5 };
            var desconto = new ContaContabilEntity { Nome = "DESCONTOS OBTIDOS", CodigoReduzido = 4401, Grau = 5 };
            var centro = new CentroDeCustoEntity { Nome = "LAVOURA", Ativo = true };
            // The first batch has no foreign keys; the stock item, depot and order need its ids,
            // and the order item needs the order's, hence three batches.
            grava(new BasicEntity[] { empresa, fornecedor, ano, unidade, despesa, desconto, centro });
            var adubo = new ItemDeEstoqueEntity { Nome = "ADUBO 04-14-08", Ativo = true, IdTipo = 1, IdUnidade = unidade.Id };
            var deposito = new LocalDeArmazenagemEntity { Nome = "DEPÓSITO", Ativo = true, IdEmpresa = empresa.Id };
            // The order's currency 1 is what the saved item must show, although the request names
            // currency 2.
            var ordem = new OrdemDeCompraEntity { IdEmpresa = empresa.Id, IdFornecedor = fornecedor.Id, Data = new DateTime(2025, 3, 1), Situacao = 1, IdMoeda = 1 };
            grava(new BasicEntity[] { adubo, deposito, ordem });
            var itemDaOrdem = new ItemDeOrdemDeCompraEntity { IdOrdem = ordem.Id, IdItem = adubo.Id, IdUnidadeDeMedida = unidade.Id, Quantidade = 20, ValorUnitario = 100 };
            grava(new BasicEntity[] { itemDaOrdem });
            // The new company has to be visible to the service, so the cached company list is
            // dropped.
            DataAccess.Cache.CacheProvider.RecuperaCache(BancoDeIntegracaoFixture.Banco).Empresas = null;
            return new Linhas
            {
                Empresa = empresa.Id, Fornecedor = fornecedor.Id, Ano = ano.Id, Unidade = unidade.Id, Adubo = adubo.Id, Despesa = despesa.Id,
                Desconto = desconto.Id, Centro = centro.Id, Deposito = deposito.Id, Ordem = ordem.Id, ItemDaOrdem = itemDaOrdem.Id
            };
        }

        /// <summary>
        /// Traced values: 10 sacks at 100 gives 1000 gross, minus a discount of 10 gives 990 net.
        /// The discount is credited to the discount account, and INSS withholding at 1.5% of 1000
        /// is 15.
        /// </summary>
        private static NotaDTO Nota(Linhas l)
        {
            return new NotaDTO
            {
                IdEmpresa = l.Empresa, IdFornecedor = l.Fornecedor, IdAnoAgricola = l.Ano, IdTipoDeEntrada = 1, NumeroNotaFiscal = 4410, SerieNotaFiscal = "1",
                DataDeEmissao = new DateTime(2025, 3, 10), DataDeEntrada = new DateTime(2025, 3, 12), ValorTotalDosProdutos = 1000m, ValorDoDesconto = 10m, ValorLiquido = 990m,
                CreditoDoDesconto = new NotaDTO.PartidaDTO { Valor = 10m, IdContaContabil = l.Desconto },
                Itens = new List<NotaDTO.ItemDTO>
                {
                    new NotaDTO.ItemDTO
                    {
                        Destino = "Estoque", IdLocalDeArmazenagem = l.Deposito,
                        ProdutoOuServico = new NotaDTO.ProdutoOuServicoDTO { IdItemDeEstoque = l.Adubo, IdUnidade = l.Unidade, Quantidade = 10, ValorUnitario = 100, ValorLiquido = 1000, CodigoNcmDoProduto = "31052000" },
                        // The currency the request names gives way to the order's.
                        OrdemDeCompra = new NotaDTO.OrdemDeCompraDTO { IdItemDaOrdem = l.ItemDaOrdem, IdMoeda = 2 },
                        Debitos = new List<NotaDTO.PartidaDTO> { new NotaDTO.PartidaDTO { Valor = 1000m, IdContaContabil = l.Despesa, IdCentroDeCustos = l.Centro } }
                    }
                },
                Retencoes = new List<NotaDTO.RetencaoDTO> { new NotaDTO.RetencaoDTO { NomeDoImposto = "INSS", Percentagem = 1.5m, ValorDaBaseDeCalculo = 1000m, ValorDaRetencao = 15m } }
            };
        }

        [Fact]
        public void nota_nova_validada_salva_com_a_ordem_e_o_desconto_depois_alterada_e_id_desconhecido_recusado()
        {
            // The work unit and its transaction are closed in finally, whichever assertion fails.
            try
            {
                // The database is set up before the transaction starts, and both precede every
                // write in GravaCadastros.
                WorkingUnit.InitWithoutSession(BancoDeIntegracaoFixture.Banco);
                WorkingUnit.StartTransaction();
                var l = GravaCadastros();
                var dto = Nota(l);

                var repositorio = new Repositorio();
                var usuario = repositorio.Usuarios.Consulta("ADMINISTRADOR");
                var servico = new NotaFiscalDeEntradaIntegracaoService(repositorio);
                // ValidaNota returns the list of faults and saves nothing; an empty list is what
                // lets SalvaNota run.
                Assert.Empty(servico.ValidaNota(dto));
                int id = servico.SalvaNota(dto, usuario).Id;
                Assert.True(id > 0);

                // A fresh Repositorio reads the note back, so the values come from what was
                // written rather than from the saving instance.
                var lida = new Repositorio().NotasFiscaisDeCompra.ConsultaNota(id, null);
                var item = lida.Itens.Single();
                Assert.Equal((4410, l.Empresa, 15m, "INSS"), (lida.NumeroNotaFiscal, lida.IdEmpresa.Value, lida.Retencoes.ValorTotal, lida.Retencoes.Itens.Single().NomeDoImposto));
                // The item takes the order of the order item it delivers, the order's currency and the item's unit.
                Assert.Equal(((int?)l.Ordem, (int?)l.ItemDaOrdem, (int?)1, (int?)l.Unidade), (item.IdOrdemDeCompra, item.IdItemDeOrdemDeCompra, item.IdMoedaDaOrdemDeCompra, item.IdUnidadeDeMedidaDaOrdemDeCompra));
                // The single debit keeps its account, cost centre and the full 1000.
                Assert.Equal((l.Despesa, (int?)l.Centro, 1000m), item.ClassificacaoContabil.Itens.Select(c => (c.IdContaContabil, c.IdCentroDeCustos, c.Valor)).Single());
                // The discount's credit is kept when no bonus credit comes with it.
                Assert.Equal(l.Desconto, lida.ClassificacaoContabilDoDesconto.Itens.Single().IdContaContabil);
                Assert.Null(lida.ClassificacaoContabilDoCredito);
                // Saving the note also writes the NCM code sent with the product onto the stock
                // item itself.
                Assert.Equal("31052000", WorkingUnit.GetDb().GetTable<ItemDeEstoqueEntity>().Cast<ItemDeEstoqueEntity>().Single(i => i.Id == l.Adubo).CodigoNcm);

                // The same note sent again with its id: the item updated in place, the withholding dropped.
                dto.IdNota = id;
                dto.Timestamp = lida.TimeStamp;
                dto.Itens[0].IdItem = item.Id;
                dto.Itens[0].ProdutoOuServico.Quantidade = 8;
                dto.Retencoes = null;
                servico = new NotaFiscalDeEntradaIntegracaoService(new Repositorio());
                Assert.Empty(servico.ValidaNota(dto));
                // The update returns the note's original id.
                Assert.Equal(id, servico.SalvaNota(dto, usuario).Id);
                lida = new Repositorio().NotasFiscaisDeCompra.ConsultaNota(id, null);
                Assert.Equal((item.Id, 8m), lida.Itens.Select(i => (i.Id, i.Quantidade)).Single());
                Assert.Empty(lida.Retencoes.Itens);
                // Only one note numbered 4410 exists after the update, so nothing was duplicated.
                Assert.Single(WorkingUnit.GetDb().GetTable<NotaFiscalDeFornecedorEntity>().Where(n => n.NumeroNotaFiscal == 4410).ToList());

                // An unknown id is caught by SalvaNota itself, which throws with the message
                // below.
                dto.IdNota = 99999;
                Assert.Equal("Nota fiscal de entrada não encontrada!",
                             Assert.Throws<Exception>(() => new NotaFiscalDeEntradaIntegracaoService(new Repositorio()).SalvaNota(dto, usuario)).Message);
            }
            finally
            {
                WorkingUnit.FinalizeWork();
            }
        }

        [Fact]
        public void validacao_relata_cada_campo_faltante_id_desconhecido_e_data_invalida()
        {
            try
            {
                WorkingUnit.InitWithoutSession(BancoDeIntegracaoFixture.Banco);
                WorkingUnit.StartTransaction();
                var l = GravaCadastros();
                var repositorio = new Repositorio();

                var semItens = Nota(l);
                // Without items, this one error is the whole result, even though the rest of the
                // note is valid.
                semItens.Itens = null;
                Assert.Equal(new[] { "Nenhum produto/serviço informado!" }, new NotaFiscalDeEntradaIntegracaoService(repositorio).ValidaNota(semItens));

                // Each change breaks one rule, and each fault is reported. Header faults come
                // first, then the discount credit, then item faults by position and debit, then
                // withholdings and referenced notes.
                var errada = Nota(l);
                errada.IdEmpresa = 0;
                errada.IdFornecedor = 99999;
                errada.IdInscricaoEstadual = 99999;
                errada.IdAnoAgricola = 0;
                errada.IdTipoDeEntrada = 9;
                errada.NumeroNotaFiscal = 0;
                errada.DataDeEntrada = default(DateTime);
                errada.CreditoDoDesconto.IdContaContabil = 99999;
                var item = errada.Itens[0];
                item.Destino = "Consumo";
                item.OrdemDeCompra.IdItemDaOrdem = 99999;
                item.ProdutoOuServico.IdItemDeEstoque = 99999;
                item.ProdutoOuServico.Quantidade = 0;
                item.Debitos[0].IdCentroDeCustos = 99999;
                // The second item has only a destination, which yields the missing product/service
                // error for item 2.
                errada.Itens.Add(new NotaDTO.ItemDTO { Destino = "Estoque" });
                // A second INSS entry repeats the tax already withheld.
                errada.Retencoes.Add(new NotaDTO.RetencaoDTO { NomeDoImposto = "INSS" });
                // The first referenced note is empty; the second names an id that does not exist.
                errada.NotasReferenciadas = new List<NotaDTO.NotaReferenciadaDTO> { new NotaDTO.NotaReferenciadaDTO(), new NotaDTO.NotaReferenciadaDTO { IdNotaDeFornecedorReferenciada = 99999 } };
                Assert.Equal(new[]
                {
                    "Empresa não informada!", "Fornecedor não encontrado!", "Inscrição estadual não encontrada!", "Ano agrícola não informado!",
                    "Tipo de entrada inválido!", "Número da nota fiscal não informado!", "Data de entrada inválida!", "Conta contábil não encontrada no crédito do desconto!",
                    "Item de estoque não encontrado para o item 1!", "Quantidade não informada para o item 1!", "Destino inválido para o item 1!",
                    "Item da ordem de compra não encontrado para o item 1!", "Centro de custo não encontrado no débito 1 do item 1!",
                    "Produto/serviço não informado para o item 2!", "Retenção de INSS informada mais de uma vez!",
                    "Nota referenciada 1 não informada!", "Nota de fornecedor referenciada 2 não encontrada!"
                }, new NotaFiscalDeEntradaIntegracaoService(repositorio).ValidaNota(errada));

                // A lot must be the stock item's.
                var outroLote = new LoteDeEstoqueEntity { IdItemDeEstoque = l.Adubo + 1000, Numero = "L-1" };
                // The lot belongs to another item id, so an otherwise valid note that names it
                // fails on that alone.
                WorkingUnit.GetDb().GetTable<LoteDeEstoqueEntity>().InsertOnSubmit(outroLote);
                WorkingUnit.GetDb().SubmitChanges();
                var comLote = Nota(l);
                comLote.Itens[0].ProdutoOuServico.IdLote = outroLote.Id;
                Assert.Equal(new[] { "Lote não corresponde ao item de estoque informado para o item 1!" }, new NotaFiscalDeEntradaIntegracaoService(repositorio).ValidaNota(comLote));
            }
            finally
            {
                // Closes the work unit and its transaction, even after a failed assertion.
                WorkingUnit.FinalizeWork();
            }
        }
    }
}
