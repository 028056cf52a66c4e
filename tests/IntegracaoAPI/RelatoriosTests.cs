/*
 * Exercises the HTTP CSV exports against rows committed through the fixture's Grava, Lancamento,
 * Partida and Movimento helpers, which are imported statically. Each test writes parent rows first
 * so that the rows referring to them can use their generated Ids. It then fetches a CSV with Csv
 * and the fixture's Token, picks a row with Linha by a value it contains, and compares columns by
 * header name. The database is shared, so rows are picked by values unique to the test. Error
 * cases read the body text that the route returns instead of a CSV.
 */
using System;
using System.Linq;
using DataAccess.Context;
using DataAccess.Entity;
using Domain.entity;
using Xunit;
using static Tests.IntegracaoAPI.BancoDeIntegracaoFixture;

namespace Tests.IntegracaoAPI
{
    /// <summary>
    /// The CSV exports of IntegracaoAPIService over HTTP, on rows committed to
    /// TESTE_INTEGRACAO_API; a failure is answered as the body's text.
    /// </summary>
    [Collection("IntegracaoAPI")]
    public class RelatoriosTests
    {
        /// <summary>
        /// Returns the second item of Chama's result, the body text, which carries an export's
        /// error message.
        /// </summary>
        private static string texto(string rota) => Chama(rota).Item2;

        /// <summary>
        /// Formats a value with thousands grouping and two decimals in the current culture, so that
        /// expected values match the export's text. For example, v(38.5m) gives 38.50.
        /// </summary>
        private static string v(decimal valor) => valor.ToString("#,##0.00");

        /// <summary>
        /// Every instalment of every loan, with its contract and what its payable has paid.
        /// </summary>
        [Fact]
        public void parcelas_de_financiamentos_com_o_contrato_e_o_pagamento()
        {
            // The company, bank, category and payable are written first because the contract takes
            // their Ids. The payment and the instalments are written after them.
            var empresa = new EmpresaEntity { Nome = "AGRO A", Ativa = true };
            var banco = new ClienteFornecedorEntity { Nome = "BANCO RURAL", Cnpj = "00111222000133", Ativo = true };
            var categoria = new CategoriaDeFinanciamentoEntity { Nome = "CUSTEIO" };
            // The payable of 10500 is the first instalment's principal of 10000 plus its interest
            // of 500.
            var conta = new ContaAPagar { Origem = "Financiamento", ValorPrincipal = 10500m, DataVencimento = new DateTime(2060, 3, 10) };
            Grava(empresa, banco, categoria, conta);
            var contrato = new ContratoDeFinanciamentoEntity { Numero = "CT-9", IdEmpresa = empresa.Id, IdFornecedor = banco.Id, IdCategoria = categoria.Id, DataDaContratacao = new DateTime(2059, 8, 1),
                                                               Garantia = "PENHOR", TaxaEfetivaDeJuros = 8.5m, ValorTomado = 20000m, ValorTotalDoInvestimento = 25000m };
            Grava(contrato, new PagamentoDeTituloEntity { IdContaAPagar = conta.Id, DataPagamento = new DateTime(2060, 3, 9), ValorPrincipal = 5000m, ValorPago = 5250m });
            Grava(new ParcelaDeContratoDeFinanciamentoEntity { IdContrato = contrato.Id, NumeroParcela = "1/2", DataVencimento = new DateTime(2060, 3, 10), ValorPrincipal = 10000m, ValorDosJuros = 500m, IdContaAPagar = conta.Id },
                  new ParcelaDeContratoDeFinanciamentoEntity { IdContrato = contrato.Id, NumeroParcela = "2/2", DataVencimento = new DateTime(2061, 3, 10), ValorPrincipal = 10000m, ValorDosJuros = 500m });

            var csv = Csv("/ParcelasDeFinanciamentos/" + Token);
            // Rows are limited to those holding CT-9, so rows of other contracts in the shared
            // database are ignored. Column 25 holds the instalment number.
            Assert.Equal(new[] { "1/2", "2/2" }, csv.Where(l => l.Contains("CT-9")).Select(l => l[25]));
            var paga = Linha(csv, "1/2");
            Assert.Equal(("00111222000133", "01/08/2059", "09/03/2060", "10/03/2060", "AGRO A", "CUSTEIO", "PENHOR"),
                         (paga["CnpjDoFornecedor"], paga["DataDaContratacao"], paga["DataPagamento"], paga["DataVencimento"], paga["NomeDaEmpresa"], paga["NomeDaCategoria"], paga["Garantia"]));
            // ValorPago comes from the payment, not its principal of 5000. The total is the
            // payable's 10500, and the rate is the contract's 8.5.
            Assert.Equal((10500m, 5250m, 8.5m), (decimal.Parse(paga["ValorTotalDaContaAPagar"]), decimal.Parse(paga["ValorPago"]), decimal.Parse(paga["TaxaAnualDeJuros"])));
        }

        /// <summary>
        /// Budget 5 version 2, July 2050 to June 2051 (a column group for each of its twelve months): July
        /// budgets 1000 and posts 800 (a forecast line and one after the period stay out), August 500 and
        /// none, January 2051 700 and 650.
        /// </summary>
        [Fact]
        public void orcado_e_realizado_por_conta_e_mes_no_periodo_do_orcamento()
        {
            var conta = new ContaContabilEntity { Nome = "COMBUSTÍVEIS", Classificacao = "3.5", CodigoReduzido = 35, Grau = 5 };
            var orcamento = new OrcamentoEntity { Numero = 5, Versao = 2, DataInicial = new DateTime(2050, 7, 1), DataFinal = new DateTime(2051, 6, 30) };
            var julho = Lancamento(new DateTime(2050, 7, 20));
            var previsto = Lancamento(new DateTime(2050, 7, 21), previsao: true);
            var depois = Lancamento(new DateTime(2051, 7, 5));
            var janeiro = Lancamento(new DateTime(2051, 1, 10));
            Grava(conta, orcamento, julho, previsto, depois, janeiro);
            // July's lines, 900 and -100, give 800. The 999 on the entry written with previsao and
            // the 888 on July 2051, after the budget's DataFinal, must not be counted. January has
            // 650.
            Grava(new VerbaDeOrcamentoEntity { IdOrcamento = orcamento.Id, IdContaContabil = conta.Id, Competencia = new DateTime(2050, 7, 1), Valor = 1000m },
                  new VerbaDeOrcamentoEntity { IdOrcamento = orcamento.Id, IdContaContabil = conta.Id, Competencia = new DateTime(2050, 8, 1), Valor = 500m },
                  new VerbaDeOrcamentoEntity { IdOrcamento = orcamento.Id, IdContaContabil = conta.Id, Competencia = new DateTime(2051, 1, 1), Valor = 700m },
                  Partida(julho, conta.Id, 900m), Partida(julho, conta.Id, -100m), Partida(previsto, conta.Id, 999m), Partida(depois, conta.Id, 888m), Partida(janeiro, conta.Id, 650m));

            var csv = Csv($"/OrcadoRealizado/{Token}/5/2");
            Assert.Equal(new[] { "Conta", "07/2050 Orcado", "07/2050 Realizado", "07/2050 Diferença", "07/2050 %" }, csv[0].Take(5));
            // 49 columns are the Conta column plus 12 months × 4 columns.
            Assert.Equal(49, csv[0].Length);
            Assert.Equal("06/2051 %", csv[0].Last());
            var linha = Linha(csv, "3.5 - COMBUSTÍVEIS");
            Assert.Equal((700m, 650m), (decimal.Parse(linha["01/2051 Orcado"]), decimal.Parse(linha["01/2051 Realizado"])));
            // July: the difference is 800 - 1000 = -200 and the share is 800 / 1000 = 80%. August:
            // 500 is budgeted with 0 posted, giving -500 and 0%. Every fourth value (i % 4 == 3)
            // takes the % suffix.
            Assert.Equal(new[] { "3.5 - COMBUSTÍVEIS" }.Concat(new[] { 1000m, 800m, -200m, 80m, 500m, 0m, -500m, 0m }.Select((x, i) => x.ToString("0.00") + (i % 4 == 3 ? "%" : ""))),
                         csv.Single(l => l[0].Contains("COMBUSTÍVEIS")).Take(9));
            // Budget 5 has no version 3, so the route answers with this text.
            Assert.Equal("Orçamento não encontrado.", texto($"/OrcadoRealizado/{Token}/5/3"));
        }

        /// <summary>
        /// Each line of each posted entry, with its account and participant; the period route
        /// takes both days.
        /// </summary>
        [Fact]
        public void lancamentos_contabeis_por_partida_e_do_periodo()
        {
            var conta = new ContaContabilEntity { Nome = "FRETES SOBRE VENDAS", Classificacao = "3.9", CodigoReduzido = 39, Grau = 5 };
            var transportadora = new ClienteFornecedorEntity { Nome = "TRANSPORTES ÁGUIA", Ativo = true };
            var marco = Lancamento(new DateTime(2045, 3, 31));
            var abril = Lancamento(new DateTime(2045, 4, 1));
            marco.NumeroDocumento = "CTE-7";
            Grava(conta, transportadora, marco, abril);
            var frete = Partida(marco, conta.Id, 350m);
            // Only the March line has the carrier as participant, so Linha finds that line by the
            // carrier's name.
            frete.IdClienteFornecedor = transportadora.Id;
            Grava(frete, Partida(abril, conta.Id, 20m));

            var partida = Linha(Csv("/LancamentosContabeis/" + Token, true), "TRANSPORTES ÁGUIA");
            Assert.Equal((marco.Id.ToString(), "31/03/2045", "CTE-7", "3.9", "FRETES SOBRE VENDAS", "39", 350m),
                         (partida["IdLancamento"], partida["DataReferencia"], partida["NumeroDocumento"], partida["Classificacao"], partida["ContaContabil"], partida["CodigoReduzido"], decimal.Parse(partida["ValorDebito"])));
            // The period is inclusive: the entry of 31 March falls inside it and the one of 1
            // April does not. Skip(1) drops the header row.
            Assert.Equal(new[] { marco.Id.ToString() }, Csv($"/LancamentosContabeisDoPeriodo/{Token}/2045-03-01/2045-03-31", true).Skip(1).Select(l => l[0]));
            // Month 13 cannot be parsed, so the route answers with text.
            Assert.Equal("Datas inválidas.", texto($"/LancamentosContabeisDoPeriodo/{Token}/2045-13-01/2045-03-31"));
        }

        /// <summary>
        /// The year's posted lines on the field's cost centre, with the input of the stock issue they
        /// post; a forecast line stays out.
        /// </summary>
        [Fact]
        public void custos_agricolas_das_partidas_no_centro_de_custo_da_lavoura_com_o_insumo_movimentado()
        {
            var ano = new AnoAgricolaEntity { AnoFormatado = "2035/2036", DataInicial = new DateTime(2035, 7, 1), DataFinal = new DateTime(2036, 6, 30) };
            var fazenda = new Fazenda { IdEmpresa = 1, Nome = "Fazenda Boa Vista", IdUnidadeDeNegocio = 1, Ativa = 1 };
            var insumos = new ContaContabilEntity { Nome = "FERTILIZANTES", Classificacao = "3.1.01", CodigoReduzido = 3101, Grau = 5 };
            var adubo = new ItemDeEstoqueEntity { Nome = "ADUBO 04-14-08", Ativo = true, IdTipo = 1, IdUnidade = 1, IdGrupoDeEstoque = 1 };
            var soja = new CulturaEntity { Nome = "SOJA", Ativo = true };
            Grava(ano, fazenda, insumos, adubo, soja);
            var talhao = new Talhao { IdAnoAgricola = ano.Id, IdFazenda = fazenda.Id, Codigo = "T1", Nome = "Norte", AreaUtil = 40m };
            var retirada = Movimento(adubo.Id, 1, "SAIDA", 10m, 1500m, new DateTime(2035, 10, 1));
            Grava(talhao, retirada);
            // The first entry points to the stock issue through its origin. The second has no
            // origin. The third is written with the flag true and must stay out.
            var daRetirada = Lancamento(retirada.DataReferencia, ano.Id, origem: "MovimentoDeEstoque", idOrigem: retirada.Id);
            var manual = Lancamento(retirada.DataReferencia, ano.Id);
            var previsto = Lancamento(retirada.DataReferencia, ano.Id, true);
            // The field links the farm's plot to cost centre 77 and an area of 38.5. The area is
            // repeated on each row.
            Grava(daRetirada, manual, previsto, new Lavoura { IdAnoAgricola = ano.Id, Safra = "VERÃO", IdFazenda = fazenda.Id, IdTalhao = talhao.Id, IdCentroDeCusto = 77, Area = 38.5m,
                                                              IdCultura = soja.Id, IdEmpresa = 1, Situacao = true });
            // Only the lines given cost centre 77 are expected. The -1500 counterpart on account 1
            // has no such centre and does not appear.
            Grava(Partida(daRetirada, insumos.Id, 1500m, 77), Partida(daRetirada, 1, -1500m), Partida(manual, insumos.Id, -200m, 77), Partida(previsto, insumos.Id, 999m, 77));

            // The rows are ordered by length so that the -200 row, which has no input name, comes
            // before the 1500 row that names the input.
            var custos = Csv("/CustosAgricolasPorEtapa/" + Token, true).Where(l => l[4] == "Fazenda Boa Vista").Select(l => string.Join(";", l)).OrderBy(l => l.Length);
            Assert.Equal(new[] { $"2035/2036;VERÃO;SOJA;;Fazenda Boa Vista;Norte;{v(38.5m)};;;3.1.01;FERTILIZANTES;;{v(-200)}",
                                 $"2035/2036;VERÃO;SOJA;;Fazenda Boa Vista;Norte;{v(38.5m)};;;3.1.01;FERTILIZANTES;ADUBO 04-14-08;{v(1500)}" }, custos);
        }

        /// <summary>
        /// A packing order of 10/01/2037 with a raw-material entry, a discard and a pallet: the
        /// production by field and the facts of the period; dates are yyyyMMdd.
        /// </summary>
        [Fact]
        public void producao_entradas_descartes_e_pallets_da_packing()
        {
            var ano = new AnoAgricolaEntity { AnoFormatado = "2036/2037", DataInicial = new DateTime(2036, 7, 1), DataFinal = new DateTime(2037, 6, 30) };
            var fazenda = new Fazenda { IdEmpresa = 1, Nome = "Fazenda Vinhedo", IdUnidadeDeNegocio = 1, Ativa = 1 };
            var packing = new PackingHouseEntity { Nome = "PACKING INTEGRAÇÃO", Sigla = "PI", IdEmpresa = 1, IdUnidadeDeNegocio = 1, Ativa = true };
            var caixa = new ItemDeEstoqueEntity { Nome = "UVA EMBALADA 10 KG", Ativo = true, IdTipo = 1, IdUnidade = 1, IdGrupoDeEstoque = 1 };
            Grava(ano, fazenda, packing, caixa);
            var talhao = new Talhao { IdAnoAgricola = ano.Id, IdFazenda = fazenda.Id, Codigo = "P13", AreaUtil = 5m };
            var ordem = new OrdemDeProducaoPackingEntity { IdPackingHouse = packing.Id, IdLocalDeArmazenagemEmbalagens = 1, DataDeLancamento = new DateTime(2037, 1, 10) };
            var ficha = new FichaTecnicaPackingEntity { Descricao = "CAIXA 10 KG", IdProduto = caixa.Id, PesoLiquido = 10m };
            Grava(talhao, ordem, ficha);
            var lavoura = new Lavoura { IdAnoAgricola = ano.Id, Safra = "2037", IdFazenda = fazenda.Id, IdTalhao = talhao.Id, IdCentroDeCusto = 13, Area = 5m, IdCultura = 1, IdEmpresa = 1, Situacao = true };
            Grava(lavoura, new DescarteDeMateriaPrimaPackingEntity { Id = ordem.Id, IdOrdemDeProducao = ordem.Id, DescartePreLimpeza = 20m, DescarteDeColheita = 5m },
                  new PalletDaProducaoPackingEntity { IdOrdemDeProducao = ordem.Id, NumeroDoPallet = 1, IdFichaTecnica = ficha.Id, Caixas = 40, Volume = 400m });
            // The entry of 9 January becomes the field's earliest harvest date.
            Grava(new EntradaDeMateriaPrimaPackingEntity { IdOrdemDeProducao = ordem.Id, IdLavoura = lavoura.Id, DataDaEntrada = new DateTime(2037, 1, 9), PesoLiquido = 500, NumeroDeContentores = 25 });

            // The raw material is the entry's 500 and the packed weight is the pallet's 400. The
            // discards are the 20 and the 5 written above.
            var producao = Linha(Csv("/ProducaoPacking/" + Token, true), "P13");
            Assert.Equal(("2036/2037", "09/01/2037", v(500), v(400), v(20), v(5)),
                         (producao["Ano"], producao["MenorDataDeColheita"], producao["MateriaPrima"], producao["EmbaladoSemCategoria"], producao["DescarteDePreLimpeza"], producao["DescarteDeColheita"]));
            var entrada = Linha(Csv($"/EntradasDeMateriaPrimaPacking/{Token}/20370101/20370110", true), "P13");
            Assert.Equal(("PI", "25", 500m.ToString("#,##0")), (entrada["SiglaDaPackingHouse"], entrada["NumeroDeContentores"], entrada["PesoLiquidoTotal"]));
            // The total discard is 20 + 5 = 25.
            Assert.Equal(v(25), Linha(Csv($"/DescartesDeMateriaPrimaPacking/{Token}/20370110/20370110", true), "PI")["DescarteTotal"]);
            var pallet = Linha(Csv($"/ProducaoPacking/{Token}/20370110/20370110", true), "CAIXA 10 KG");
            Assert.Equal(("UVA EMBALADA 10 KG", "SIMPLES", "40", v(400)), (pallet["NomeDoProduto"], pallet["TipoDeCaixa"], pallet["NumeroDeCaixas"], pallet["PesoLiquidoTotal"]));
            // No production falls between 11 and 31 January, so only the header row comes back.
            Assert.Single(Csv($"/ProducaoPacking/{Token}/20370111/20370131", true));
            Assert.Equal("Datas inválidas. Utilize o formato aaaammdd.", texto($"/DescartesDeMateriaPrimaPacking/{Token}/10-01-2037/20370110"));
            // A start date after the end date is refused with this text.
            Assert.Equal("A data inicial deve ser menor ou igual à data final.", texto($"/EntradasDeMateriaPrimaPacking/{Token}/20370110/20370101"));
        }

        /// <summary>
        /// Closed timesheets summed by year, company, client and month, with the unit value.
        /// </summary>
        [Fact]
        public void sumario_das_folhas_de_servicos_fechadas_por_mes()
        {
            var cliente = new ClienteFornecedorEntity { Nome = "COLHEITAS PARCEIRAS", Ativo = true };
            Grava(cliente);
            // The values are passed as command parameters {0} to {2}. Two closed rows fall in
            // March 2046. The open row must be left out.
            Le(db => db.ExecuteCommand("INSERT INTO [FolhaDeServicos] ([IdEmpresa], [IdCliente], [DataDeReferencia], [Quantidade], [ValorTotal], [Situacao]) VALUES " +
                                       "(1, {0}, {1}, 10, 100, N'Fechada'), (1, {0}, {2}, 5, 60, N'Fechada'), (1, {0}, {2}, 99, 990, N'Aberta')",
                                       cliente.Id, new DateTime(2046, 3, 2), new DateTime(2046, 3, 20)));

            var sumario = Linha(Csv("/SumarioFolhasDeServicos/" + Token, true), "COLHEITAS PARCEIRAS");
            // March sums 10 + 5 = 15 and 100 + 60 = 160, with a unit value of 160 / 15. April has
            // no rows: its quantity is empty while its unit value is 0.
            Assert.Equal(("2046", "1", v(15), v(160), v(160m / 15), "", "0"),
                         (sumario["Ano"], sumario["Empresa"], sumario["Quantidade 03"], sumario["Valor Total 03"], sumario["Valor Unitário 03"], sumario["Quantidade 04"], sumario["Valor Unitário 04"]));
        }
    }
}
