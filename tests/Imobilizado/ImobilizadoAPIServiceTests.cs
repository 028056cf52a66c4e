/*
 * Calls ImobilizadoAPIService's methods the way the REST host does: JSON bodies go in as streams
 * built by corpo, and replies are unwrapped by dados on success or erro on failure. Items are
 * created through the SOAP ImobilizadoService, and maintenances through the API. xUnit gives every
 * test in the class one shared BancoDeImobilizadoFixture. Because rows from other tests stay in
 * that database, each test creates its own items and checks only rows tied to their ids, or
 * compares counts before and after. Row-level assertions read the tables directly through the
 * fixture's Linhas.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using DataAccess.Entity;
using DataTransfer.DTO;
using DataTransfer.Proxy.API;
using Newtonsoft.Json;
using VeldeVik.services;
using Xunit;

namespace Tests.Imobilizado
{
    /// <summary>
    /// The jobs of ImobilizadoAPIService, called as the REST host calls them, on the
    /// TESTE_IMOBILIZADO database.
    /// </summary>
    public class ImobilizadoAPIServiceTests : IClassFixture<BancoDeImobilizadoFixture>
    {
        /// <summary>
        /// One instance for every test in the class, so its data accumulates across tests.
        /// </summary>
        private readonly BancoDeImobilizadoFixture banco;
        /// <summary>
        /// xUnit builds a new test class instance per test, so both services are created fresh each
        /// time.
        /// </summary>
        private readonly ImobilizadoAPIService servico = new ImobilizadoAPIService();
        private readonly ImobilizadoService soap = new ImobilizadoService();

        public ImobilizadoAPIServiceTests(BancoDeImobilizadoFixture banco)
        {
            this.banco = banco;
        }

        /// <summary>
        /// Serialized with Newtonsoft to UTF-8 bytes, the form the REST methods read their body
        /// from.
        /// </summary>
        private static Stream corpo(object conteudo) => new MemoryStream(Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(conteudo)));

        private static T dados<T>(ApiResponseDTO resposta)
        {
            Assert.True(resposta.IsSucesso, resposta.Mensagem);
            // A null Dados becomes the JSON literal "null", because DeserializeObject throws on a
            // null string but returns the default for that literal.
            return JsonConvert.DeserializeObject<T>(resposta.Dados ?? "null");
        }

        private static string erro(ApiResponseDTO resposta)
        {
            Assert.False(resposta.IsSucesso);
            // Removing "\r" lets several messages be split on "\n" whatever line ending the
            // service used.
            return resposta.Mensagem.Replace("\r", "");
        }

        /// <summary>
        /// Creates an active item in the fixture's company; a parent id makes it a component of
        /// that item.
        /// </summary>
        private int item(string descricao, int? idItemPai = null) => soap.SalvaItemDeImobilizado(banco.Sessao, new ItemDeImobilizadoDTO
        {
            Descricao = descricao, IdEmpresa = banco.Empresa, Ativo = true, IdItemPai = idItemPai
        }).Id;

        /// <summary>
        /// Type, specifications, quantity and supplier are fixed. The optional leitura is the
        /// hour-meter reading that feeds the history test.
        /// </summary>
        private int manutencao(int idItem, DateTime data, decimal valor, decimal? leitura = null) =>
            dados<IdentificadorDTO>(servico.SalvaManutencaoDeAtivoFixo(banco.Sessao, corpo(new ManutencaoDeAtivoFixoDTO
            {
                IdItemDeImobilizado = idItem, Data = data, TipoDeManutencao = "PREVENTIVA", Especificacoes = "TROCA DE ÓLEO",
                Quantidade = 20, ValorLiquido = valor, LeituraHorimetro = leitura, IdFornecedor = banco.Fornecedor
            }))).Id;

        [Fact]
        public void manutencao_salva_consultada_listada_e_excluida()
        {
            int trator = item("TRATOR MF 4292");
            int id = manutencao(trator, new DateTime(2025, 3, 12), 850m, 1520m);
            var lida = dados<ManutencaoDeAtivoFixoDTO>(servico.ConsultaManutencaoDeAtivoFixo(banco.Sessao, id.ToString()));
            // The date 12/03/2025 resolves to the fixture's 2024/2025 year, and the supplier name
            // comes from the fixture's supplier.
            Assert.Equal(("TRATOR MF 4292", "2024/2025", "OFICINA DIESEL", 850m, 1520m), (lida.DescricaoDoItem, lida.AnoFormatado, lida.NomeDoFornecedor, lida.ValorLiquido, lida.LeituraHorimetro));

            lida.ValorLiquido = 900m;
            // Saving the read DTO with its Id updates the row in place and returns the same Id.
            Assert.Equal(id, dados<IdentificadorDTO>(servico.SalvaManutencaoDeAtivoFixo(banco.Sessao, corpo(lida))).Id);
            var filtro = new FiltroDeManutencoesDeAtivoFixoDTO { IdsItensDeImobilizado = new List<int> { trator } };
            Assert.Equal(new decimal?[] { 900m }, dados<List<ManutencaoDeAtivoFixoDTO>>(servico.ListaManutencoesDeAtivoFixo(banco.Sessao, corpo(filtro))).Select(m => m.ValorLiquido));

            // The id is still there after this refusal, since deleting it alone on the next line
            // succeeds. So a batch with one unknown id deletes nothing.
            Assert.Equal("Manutenção do ativo fixo não encontrada!", erro(servico.ExcluiManutencoesDeAtivoFixo(banco.Sessao, corpo(new[] { id, 9999 }))));
            Assert.True(servico.ExcluiManutencoesDeAtivoFixo(banco.Sessao, corpo(new[] { id })).IsSucesso);
            Assert.Empty(dados<List<ManutencaoDeAtivoFixoDTO>>(servico.ListaManutencoesDeAtivoFixo(banco.Sessao, corpo(filtro))));
            // A deleted maintenance is reported with the same message as an unknown one.
            Assert.Equal("Manutenção do ativo fixo não encontrada!", erro(servico.ConsultaManutencaoDeAtivoFixo(banco.Sessao, id.ToString())));
        }

        [Fact]
        public void manutencao_desconhecida_ou_invalida_e_recusada_sem_gravar()
        {
            int antes = banco.Linhas<ManutencaoDeAtivoFixoEntity>().Count;
            // An unknown Id is refused instead of being inserted as new.
            Assert.Equal("Manutenção do ativo fixo não encontrada!", erro(servico.SalvaManutencaoDeAtivoFixo(banco.Sessao, corpo(new ManutencaoDeAtivoFixoDTO { Id = 9999 }))));
            // All validation messages come back together, in this order. The date 2031-01-01 falls
            // in no agricultural year, and −1 fails the non-negative rule.
            Assert.Equal(new[] { "Item do imobilizado não informado!", "Ano agrícola não encontrado!", "Valor líquido não pode ser negativo!" },
                         erro(servico.SalvaManutencaoDeAtivoFixo(banco.Sessao, corpo(new ManutencaoDeAtivoFixoDTO { IdItemDeImobilizado = 9999, Data = new DateTime(2031, 1, 1), ValorLiquido = -1 }))).Split('\n'));
            // Neither refused save wrote a row.
            Assert.Equal(antes, banco.Linhas<ManutencaoDeAtivoFixoEntity>().Count);
            // An unknown session throws instead of returning a failure response.
            Assert.ThrowsAny<Exception>(() => servico.ListaItensDoImobilizadoProxy("sessao-desconhecida"));
        }

        [Fact]
        public void depreciacoes_listadas_por_item_ano_e_datas()
        {
            int galpao = item("GALPÃO DE INSUMOS");
            // The two depreciations bracket the filter's end date, so only the January one should
            // be listed.
            banco.Grava(new DepreciacaoDeItemDeImobilizadoEntity { IdItemDeImobilizado = galpao, IdAnoAgricola = banco.Ano, DataDeReferencia = new DateTime(2025, 1, 31), Valor = 100m },
                        new DepreciacaoDeItemDeImobilizadoEntity { IdItemDeImobilizado = galpao, IdAnoAgricola = banco.Ano, DataDeReferencia = new DateTime(2025, 2, 28), Valor = 100m });
            var lista = dados<List<DepreciacaoDTO>>(servico.ListaDepreciacoes(banco.Sessao, corpo(new FiltroDeDepreciacoesDTO
            {
                IdsItensDeImobilizado = new List<int> { galpao }, IdAnoAgricola = banco.Ano, DataFinal = new DateTime(2025, 1, 31)
            })));
            // DataFinal is inclusive: the row dated exactly 31/01/2025 is kept.
            Assert.Equal(new[] { ("GALPÃO DE INSUMOS", "2024/2025", new DateTime(2025, 1, 31), 100m) }, lista.Select(d => (d.DescricaoDoItem, d.AnoFormatado, d.DataDeReferencia, d.Valor)));
        }

        [Fact]
        public void inventario_por_situacao_e_componentes_e_exclusao_so_de_item_livre()
        {
            // The trailer gets the axle as a component, and the wheelbarrow stays unattached.
            int carreta = item("CARRETA GRANELEIRA"), eixo = item("EIXO DA CARRETA", carreta), livre = item("CARRINHO DE MÃO");
            // The inactive item must be absent from the proxy list and from the first inventory
            // listing.
            soap.SalvaItemDeImobilizado(banco.Sessao, new ItemDeImobilizadoDTO { Descricao = "CARRETA ANTIGA", IdEmpresa = banco.Empresa, Ativo = false });
            var proxies = dados<List<ItemDeImobilizadoProxy>>(servico.ListaItensDoImobilizadoProxy(banco.Sessao));
            Assert.Contains(proxies, p => p.Id == carreta && p.Descricao == "CARRETA GRANELEIRA");
            Assert.DoesNotContain(proxies, p => p.Descricao == "CARRETA ANTIGA");
            // With these flags the component and the inactive item are left out; with all three
            // "true" the component appears.
            var semComponentes = dados<List<ItemDeImobilizadoDTO>>(servico.ListaItensDoInventario(banco.Sessao, "true", "false", "false")).Select(i => i.Descricao).ToList();
            Assert.Contains("CARRETA GRANELEIRA", semComponentes); Assert.DoesNotContain("EIXO DA CARRETA", semComponentes); Assert.DoesNotContain("CARRETA ANTIGA", semComponentes);
            Assert.Contains("EIXO DA CARRETA", dados<List<ItemDeImobilizadoDTO>>(servico.ListaItensDoInventario(banco.Sessao, "true", "true", "true")).Select(i => i.Descricao));

            // An item with components is refused first.
            Assert.Equal("O item CARRETA GRANELEIRA possui componentes e não pode ser excluído!", erro(servico.ExcluiItemDoImobilizado(banco.Sessao, corpo(carreta))));
            manutencao(eixo, new DateTime(2025, 1, 5), 10m);
            // A maintenance on the component blocks deleting it.
            Assert.Equal("O item EIXO DA CARRETA possui manutenções e não pode ser excluído!", erro(servico.ExcluiItemDoImobilizado(banco.Sessao, corpo(eixo))));
            // A zeroing record does not block deletion, and it is removed together with the item.
            soap.ZeraHorimetroOdometro(banco.Sessao, livre, new DateTime(2025, 1, 1));
            Assert.True(servico.ExcluiItemDoImobilizado(banco.Sessao, corpo(livre)).IsSucesso);
            Assert.DoesNotContain(banco.Linhas<ItemDeImobilizadoEntity>(), i => i.Id == livre);
            Assert.DoesNotContain(banco.Linhas<ZeramentoDeHorimetroOdometroEntity>(), z => z.IdItemDeImobilizado == livre);
            // Deleting the same item again reports it as not found.
            Assert.Equal("Item do imobilizado não encontrado!", erro(servico.ExcluiItemDoImobilizado(banco.Sessao, corpo(livre))));
        }

        [Fact]
        public void taxa_residual_e_contas_de_depreciacao_aplicadas_a_todos_os_itens()
        {
            int a = item("PÁ CARREGADEIRA"), b = item("RETROESCAVADEIRA");
            Assert.True(servico.SalvaTaxaDeValorResidual(banco.Sessao, corpo(new AlteracaoDeTaxaDeValorResidualDTO { IdsItens = new List<int> { a, b }, Taxa = 15m })).IsSucesso);
            Assert.True(servico.SalvaContaDebitoDepreciacao(banco.Sessao, corpo(new AlteracaoDeContaDeDepreciacaoDTO { IdsItens = new List<int> { a, b }, IdConta = banco.ContaDespesa })).IsSucesso);
            Assert.True(servico.SalvaContaCreditoDepreciacao(banco.Sessao, corpo(new AlteracaoDeContaDeDepreciacaoDTO { IdsItens = new List<int> { a, b }, IdConta = banco.ContaDepreciacao })).IsSucesso);
            // Sending no IdConta clears only b's credit account to null and leaves a's alone.
            Assert.True(servico.SalvaContaCreditoDepreciacao(banco.Sessao, corpo(new AlteracaoDeContaDeDepreciacaoDTO { IdsItens = new List<int> { b } })).IsSucesso);
            Assert.Equal(new[] { (15m, (int?)banco.ContaDespesa, (int?)banco.ContaDepreciacao), (15m, (int?)banco.ContaDespesa, (int?)null) },
                         banco.Linhas<ItemDeImobilizadoEntity>().Where(i => i.Id == a || i.Id == b).OrderBy(i => i.Id)
                              .Select(i => (i.TaxaDeValorResidual, i.IdContaDebitoDepreciacao, i.IdContaCreditoDepreciacao)));

            // 101 is outside the allowed range from 0 to 100.
            Assert.Equal("Taxa de valor residual deve estar entre 0 e 100!", erro(servico.SalvaTaxaDeValorResidual(banco.Sessao, corpo(new AlteracaoDeTaxaDeValorResidualDTO { IdsItens = new List<int> { a }, Taxa = 101m }))));
            Assert.Equal("Conta contábil não encontrada!", erro(servico.SalvaContaDebitoDepreciacao(banco.Sessao, corpo(new AlteracaoDeContaDeDepreciacaoDTO { IdsItens = new List<int> { a }, IdConta = 9999 }))));
            // One unknown id fails the whole batch: a keeps 15 instead of 5, as the last line
            // checks.
            Assert.Equal("Item do imobilizado não encontrado!", erro(servico.SalvaTaxaDeValorResidual(banco.Sessao, corpo(new AlteracaoDeTaxaDeValorResidualDTO { IdsItens = new List<int> { a, 9999 }, Taxa = 5m }))));
            Assert.Equal(15m, banco.Linhas<ItemDeImobilizadoEntity>().Single(i => i.Id == a).TaxaDeValorResidual);
        }

        [Fact]
        public void historico_de_horimetro_com_leituras_e_zeramentos_por_data()
        {
            int caminhao = item("CAMINHÃO TOCO");
            // Reading of 98000 on 10/01, zeroing on 01/02, reading of 50 on the same day, and a
            // maintenance on 20/01 with no reading.
            manutencao(caminhao, new DateTime(2025, 1, 10), 100m, 98000m);
            soap.ZeraHorimetroOdometro(banco.Sessao, caminhao, new DateTime(2025, 2, 1));
            manutencao(caminhao, new DateTime(2025, 2, 1), 100m, 50m);
            manutencao(caminhao, new DateTime(2025, 1, 20), 100m);
            var historico = dados<List<HistoricoDeHorimetroOdometroDTO>>(servico.ConsultaHistoricoDeHorimetroOdometro(banco.Sessao, caminhao.ToString()));
            // The maintenance without a reading is absent. The zeroing shows as reading 0 with
            // Zeramento true and comes before the same day's reading.
            Assert.Equal(new[] { (new DateTime(2025, 1, 10), (decimal?)98000m, false), (new DateTime(2025, 2, 1), (decimal?)0m, true), (new DateTime(2025, 2, 1), (decimal?)50m, false) },
                         historico.Select(h => (h.Data, h.Leitura, h.Zeramento)));
        }

        [Fact]
        public void custos_de_manutencao_por_item_e_ano_e_seus_detalhes()
        {
            // The new year starts on 01/07/2025, so 30/06/2025 still belongs to 2024/2025.
            var ano2 = new AnoAgricolaEntity { AnoFormatado = "2025/2026", DataInicial = new DateTime(2025, 7, 1), DataFinal = new DateTime(2026, 6, 30) };
            banco.Grava(ano2);
            int colhedora = item("COLHEDORA DE CAFÉ");
            manutencao(colhedora, new DateTime(2025, 5, 2), 400m);
            manutencao(colhedora, new DateTime(2025, 6, 30), 600m);
            manutencao(colhedora, new DateTime(2025, 8, 1), 250m);
            var custos = dados<CustosDeManutencaoAnaliticoDTO>(servico.ListaCustosDeManutencaoAnalitico(banco.Sessao, corpo(new FiltroDeManutencoesDeAtivoFixoDTO
            {
                IdsItensDeImobilizado = new List<int> { colhedora }
            })));
            // Worked sums: 400 + 600 = 1000 in two maintenances for 2024/2025, 250 in one for
            // 2025/2026, and 1250 in total.
            Assert.Equal(new[] { ("2024/2025", 2, 1000m), ("2025/2026", 1, 250m) }, custos.Itens.Select(i => (i.AnoDeCompetencia, i.NumeroDeManutencoes, i.ValorTotal)));
            Assert.Equal(1250m, custos.ValorTotal);

            // Year id plus dates from 2025-06-01 to 2025-06-30 leave only the maintenance of
            // 30/06, so the end date is inclusive.
            var detalhes = dados<List<ManutencaoDeAtivoFixoDTO>>(servico.ListaDetalhesDasManutencoesDoAtivoFixo(banco.Sessao, colhedora.ToString(), banco.Ano.ToString(), "2025-06-01", "2025-06-30"));
            Assert.Equal(new decimal?[] { 600m }, detalhes.Select(d => d.ValorLiquido));
            // A year of "0" and empty dates apply no filter, so all three maintenances of the item
            // are returned.
            Assert.Equal(3, dados<List<ManutencaoDeAtivoFixoDTO>>(servico.ListaDetalhesDasManutencoesDoAtivoFixo(banco.Sessao, colhedora.ToString(), "0", "", "")).Count);
        }
    }
}
