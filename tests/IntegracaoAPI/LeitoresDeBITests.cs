using System;
using System.Collections.Generic;
using System.Data.SqlTypes;
using System.Linq;
using DataTransfer.DTO;
using DataAccess.Entity;
using DataAccess.Reader;
using Domain.entity;
using Xunit;
using static Tests.IntegracaoAPI.LeitoresDeIntegracaoTests;

namespace Tests.IntegracaoAPI
{
    /// <summary>
    /// The readers of the data origins (I1), field expenses (I3), crop balance sheets (I4) and budget
    /// against actual (I10), on rows written to TESTE_INTEGRACAO_API and rolled back.
    /// </summary>
    [Collection("IntegracaoAPI")]
    public class LeitoresDeBITests
    {
        [Fact]
        public void I1_origens_pelo_nome()
        {
            NumaTransacao(grava =>
            {
                grava(new BasicEntity[] { new OrigemDeIntegracaoEntity { Nome = "POWER BI" }, new OrigemDeIntegracaoEntity { Nome = "ERP CONTÁBIL" } });
                Assert.Equal(new[] { "ERP CONTÁBIL", "POWER BI" }, new OrigemDeIntegracaoReader().ListaOrigens().Select(o => o.Nome).ToArray());
            });
        }

        /// <summary>
        /// A field of 40 ha on cost centre 88: the posted lines of its year on that centre by DRE group
        /// and variable-cost type; forecast lines, lines of another year and of accounts outside the
        /// groups stay out.
        /// </summary>
        [Fact]
        public void I3_I4_despesas_e_balanco_da_lavoura_pelas_partidas_do_centro_de_custo_e_romaneios()
        {
            NumaTransacao(grava =>
            {
                var ano = new AnoAgricolaEntity { AnoFormatado = "2040/2041", DataInicial = new DateTime(2040, 7, 1), DataFinal = new DateTime(2041, 6, 30) };
                var outroAno = new AnoAgricolaEntity { AnoFormatado = "2041/2042", DataInicial = new DateTime(2041, 7, 1), DataFinal = new DateTime(2042, 6, 30) };
                var fazenda = new Fazenda { IdEmpresa = 1, Nome = "Fazenda Aurora", IdUnidadeDeNegocio = 1, Ativa = 1 };
                var soja = new CulturaEntity { Nome = "SOJA", Ativo = true };
                var receita = new ContaContabilEntity { Nome = "VENDAS DE SOJA", Classificacao = "4.1", CodigoReduzido = 41, Grau = 5, GrupoDoDRE = "RECEITA BRUTA" };
                var deducao = new ContaContabilEntity { Nome = "FUNRURAL", Classificacao = "4.2", CodigoReduzido = 42, Grau = 5, GrupoDoDRE = "DEDUÇÕES DA RECEITA BRUTA" };
                var sementes = new ContaContabilEntity { Nome = "SEMENTES", Classificacao = "3.1", CodigoReduzido = 31, Grau = 5, GrupoDoDRE = "CUSTOS", TipoDeCustoVariavel = "INSUMO" };
                var arrendamento = new ContaContabilEntity { Nome = "ARRENDAMENTO", Classificacao = "3.2", CodigoReduzido = 32, Grau = 5, GrupoDoDRE = "CUSTOS" };
                var estoque = new ContaContabilEntity { Nome = "ESTOQUE", Classificacao = "1.1", CodigoReduzido = 11, Grau = 5 };
                grava(new BasicEntity[] { ano, outroAno, fazenda, soja, receita, deducao, sementes, arrendamento, estoque });
                var talhao = new Talhao { IdAnoAgricola = ano.Id, IdFazenda = fazenda.Id, Codigo = "T7", Nome = "Sul", AreaUtil = 40m };
                grava(new BasicEntity[] { talhao });
                var lavoura = new Lavoura { IdAnoAgricola = ano.Id, Safra = "VERÃO", IdFazenda = fazenda.Id, IdTalhao = talhao.Id, IdCentroDeCusto = 88, Area = 40m,
                                            IdCultura = soja.Id, IdEmpresa = 1, Situacao = true, DataDePlantioInicial = new DateTime(2040, 10, 1) };
                grava(new BasicEntity[] { lavoura });
                Func<int, DateTime, bool, LancamentoContabilEntity> lancamento = (idAno, data, previsao) => new LancamentoContabilEntity
                {
                    IdEmpresa = 1, IdAnoAgricola = idAno, DataReferencia = data, Historico = "LAVOURA T7", Origem = "Manual", IdOrigem = 1, IsPrevisao = previsao
                };
                var plantio = lancamento(ano.Id, new DateTime(2040, 10, 1), false);
                var venda = lancamento(ano.Id, new DateTime(2041, 3, 1), false);
                var previsto = lancamento(ano.Id, new DateTime(2041, 3, 1), true);
                var seguinte = lancamento(outroAno.Id, new DateTime(2041, 9, 1), false);
                grava(new BasicEntity[] { plantio, venda, previsto, seguinte,
                                          new RomaneioEntity { Data = new DateTime(2041, 2, 1), IdAnoAgricola = ano.Id, IdItemDeEstoque = 1, IdLavoura = lavoura.Id, PesoLiquidoDestino = 100000 },
                                          new RomaneioEntity { Data = new DateTime(2041, 2, 2), IdAnoAgricola = ano.Id, IdItemDeEstoque = 1, IdLavoura = lavoura.Id, PesoLiquidoDestino = 20000 } });
                grava(new BasicEntity[]
                {
                    new PartidaContabil { IdLancamento = plantio.Id, IdContaContabil = sementes.Id, IdCentroDeCusto = 88, ValorDebito = 20000m },
                    new PartidaContabil { IdLancamento = plantio.Id, IdContaContabil = estoque.Id, ValorCredito = 20000m },
                    new PartidaContabil { IdLancamento = plantio.Id, IdContaContabil = arrendamento.Id, IdCentroDeCusto = 88, ValorDebito = 5000m },
                    new PartidaContabil { IdLancamento = venda.Id, IdContaContabil = receita.Id, IdCentroDeCusto = 88, ValorCredito = 50000m },
                    new PartidaContabil { IdLancamento = venda.Id, IdContaContabil = deducao.Id, IdCentroDeCusto = 88, ValorDebito = 1000m },
                    new PartidaContabil { IdLancamento = venda.Id, IdContaContabil = estoque.Id, IdCentroDeCusto = 88, ValorDebito = 700m },
                    new PartidaContabil { IdLancamento = previsto.Id, IdContaContabil = sementes.Id, IdCentroDeCusto = 88, ValorDebito = 999m },
                    new PartidaContabil { IdLancamento = seguinte.Id, IdContaContabil = sementes.Id, IdCentroDeCusto = 88, ValorDebito = 888m }
                });

                var despesas = new BIDespesaReader().ListaDespesas().Where(d => d.AnoAgricola == "2040/2041").ToList();
                Assert.Equal(new[] { ("20401001", "ARRENDAMENTO", 5000m), ("20401001", "SEMENTES", 20000m), ("20410301", "ESTOQUE", 700m),
                                     ("20410301", "FUNRURAL", 1000m), ("20410301", "VENDAS DE SOJA", -50000m) },
                             despesas.Select(d => (d.DataReferencia.ToString("yyyyMMdd"), d.Conta, d.Valor)).OrderBy(d => d.Item1).ThenBy(d => d.Conta).ToArray());
                Assert.All(despesas, d => Assert.Equal(("VERÃO", "SOJA", "Fazenda Aurora", "Sul", "LAVOURA T7"), (d.Safra, d.Cultura, d.Fazenda, d.Talhao, d.Historico)));

                var balanco = Assert.Single(new BalancoDeLavouraReader().ListaBalancos(), b => b.IdLavoura == lavoura.Id);
                Assert.Equal(("2040/2041", "VERÃO", "T7", "Fazenda Aurora", "SOJA", (string)null, new DateTime(2040, 10, 1), 40m),
                             (balanco.AnoAgricola, balanco.Safra, balanco.CodigoDoTalhao, balanco.NomeDaFazenda, balanco.NomeDaCultura, balanco.NomeDaVariedade,
                              balanco.DataDePlantioInicial.Value, balanco.AreaDaLavoura));
                Assert.Equal((120000m, 3000m, 50000m, 1000m, 49000m, 20000m, 5000m, 25000m, 29000m, 24000m),
                             (balanco.ProducaoDaLavoura, balanco.Produtividade, balanco.ReceitaBruta, balanco.DeducoesDasReceitas, balanco.ReceitaLiquida,
                              balanco.CustosVariaveis, balanco.CustosFixos, balanco.CustoTotal, balanco.MargemDeContribuicao, balanco.MargemLiquida));
            });
        }

        /// <summary>
        /// Budget 5 version 2, July 2050 to June 2051: July budgets 1000 and posts 800 (a forecast line
        /// and one after the period stay out), August budgets 500 and posts nothing.
        /// </summary>
        [Fact]
        public void I10_orcado_e_realizado_por_conta_e_mes_no_periodo_do_orcamento()
        {
            NumaTransacao(grava =>
            {
                var conta = new ContaContabilEntity { Nome = "COMBUSTÍVEIS", Classificacao = "3.5", CodigoReduzido = 35, Grau = 5 };
                var orcamento = new OrcamentoEntity { Numero = 5, Versao = 2, DataInicial = new DateTime(2050, 7, 1), DataFinal = new DateTime(2051, 6, 30) };
                grava(new BasicEntity[] { conta, orcamento, new OrcamentoEntity { Numero = 5, Versao = 1, DataInicial = new DateTime(2050, 7, 1), DataFinal = new DateTime(2051, 6, 30) } });
                Func<DateTime, bool, LancamentoContabilEntity> lancamento = (data, previsao) => new LancamentoContabilEntity
                {
                    IdEmpresa = 1, IdAnoAgricola = 1, DataReferencia = data, Historico = "DIESEL", Origem = "Manual", IdOrigem = 1, IsPrevisao = previsao
                };
                var julho = lancamento(new DateTime(2050, 7, 20), false);
                var previsto = lancamento(new DateTime(2050, 7, 21), true);
                var depois = lancamento(new DateTime(2051, 7, 5), false);
                grava(new BasicEntity[] { julho, previsto, depois,
                                          new VerbaDeOrcamentoEntity { IdOrcamento = orcamento.Id, IdContaContabil = conta.Id, Competencia = new DateTime(2050, 7, 1), Valor = 1000m },
                                          new VerbaDeOrcamentoEntity { IdOrcamento = orcamento.Id, IdContaContabil = conta.Id, Competencia = new DateTime(2050, 8, 1), Valor = 500m } });
                grava(new BasicEntity[] { new PartidaContabil { IdLancamento = julho.Id, IdContaContabil = conta.Id, ValorDebito = 900m },
                                          new PartidaContabil { IdLancamento = julho.Id, IdContaContabil = conta.Id, ValorCredito = 100m },
                                          new PartidaContabil { IdLancamento = previsto.Id, IdContaContabil = conta.Id, ValorDebito = 999m },
                                          new PartidaContabil { IdLancamento = depois.Id, IdContaContabil = conta.Id, ValorDebito = 888m } });

                var lido = new OrcamentoReader().ConsultaOrcamentoPorNumeroEVersao(5, 2);
                Assert.Equal((orcamento.Id, new DateTime(2050, 7, 1), new DateTime(2051, 6, 30)), (lido.Id, lido.DataInicial, lido.DataFinal));
                Assert.Null(new OrcamentoReader().ConsultaOrcamentoPorNumeroEVersao(5, 3));

                var orcadoRealizado = new OrcadoRealizadoReader().ConsultaOrcadoRealizado(new[] { lido.Id }.ToList(), "Competência");
                orcadoRealizado.Calcula();
                var verba = Assert.Single(orcadoRealizado.Verbas);
                Assert.Equal((conta.Id, "3.5 - COMBUSTÍVEIS"), (verba.IdConta, verba.DescricaoDaConta));
                Assert.Equal((1000m, 800m, -200m, 80m), (verba.ValorOrcado07, verba.ValorRealizado07, verba.ValorDiferenca07, verba.PercentagemRealizada07));
                Assert.Equal((500m, 0m, -500m, 0m), (verba.ValorOrcado08, verba.ValorRealizado08, verba.ValorDiferenca08, verba.PercentagemRealizada08));
                Assert.Equal((0m, 0m), (verba.ValorOrcado06, verba.PercentagemRealizada06));
            });
        }

        /// <summary>
        /// A loan of company A with two instalments (one due in the period, half paid through its
        /// payable) and one of company B: filtered by company, lender and due date.
        /// </summary>
        [Fact]
        public void I9_parcelas_de_financiamentos_do_filtro_com_o_contrato_e_o_pagamento()
        {
            NumaTransacao(grava =>
            {
                var empresa = new EmpresaEntity { Nome = "AGRO A", Ativa = true };
                var outraEmpresa = new EmpresaEntity { Nome = "AGRO B", Ativa = true };
                var banco = new ClienteFornecedorEntity { Nome = "BANCO RURAL", Cnpj = "00111222000133", Ativo = true };
                var categoria = new CategoriaDeFinanciamentoEntity { Nome = "CUSTEIO" };
                var conta = new ContaAPagar { Origem = "Financiamento", ValorPrincipal = 10500m, DataVencimento = new DateTime(2060, 3, 10) };
                grava(new BasicEntity[] { empresa, outraEmpresa, banco, categoria, conta });
                var imovel = new ImovelRuralEntity { Nome = "SÍTIO ALEGRE", IdEmpresa = empresa.Id, Ativo = true, Matricula = "M-123" };
                grava(new BasicEntity[] { imovel, new PagamentoDeTituloEntity { IdContaAPagar = conta.Id, DataPagamento = new DateTime(2060, 3, 9), ValorPrincipal = 5000m, ValorPago = 5250m } });
                Func<EmpresaEntity, ContratoDeFinanciamentoEntity> contrato = e => new ContratoDeFinanciamentoEntity
                {
                    Numero = "CT-" + e.Nome, IdEmpresa = e.Id, IdFornecedor = banco.Id, IdCategoria = categoria.Id, DataDaContratacao = new DateTime(2059, 8, 1),
                    Garantia = "PENHOR", TaxaEfetivaDeJuros = 8.5m, ValorTomado = 20000m, ValorTotalDoInvestimento = 25000m, IdImovelRural = imovel.Id
                };
                var doA = contrato(empresa);
                var doB = contrato(outraEmpresa);
                grava(new BasicEntity[] { doA, doB });
                Func<ContratoDeFinanciamentoEntity, string, DateTime, int?, ParcelaDeContratoDeFinanciamentoEntity> parcela = (c, numero, vencimento, idConta) => new ParcelaDeContratoDeFinanciamentoEntity
                {
                    IdContrato = c.Id, NumeroParcela = numero, DataVencimento = vencimento, ValorPrincipal = 10000m, ValorDosJuros = 500m, IdContaAPagar = idConta
                };
                grava(new BasicEntity[] { parcela(doA, "1/2", new DateTime(2060, 3, 10), conta.Id), parcela(doA, "2/2", new DateTime(2061, 3, 10), null),
                                          parcela(doB, "1/1", new DateTime(2060, 3, 10), null) });

                var filtro = new FiltroDoRelatorioDeFinanciamentosDTO
                {
                    IdsEmpresas = new List<int> { empresa.Id }, IdsFornecedores = new List<int>(), IsIncluirQualquerFornecedor = true,
                    PeriodoDeVencimento = new BasicPeriodoDTO(new DateTime(2060, 1, 1), new DateTime(2060, 12, 31))
                };
                var lida = Assert.Single(new RelatorioDeFinanciamentosReader().GeraRelatorio(filtro).Parcelas);
                Assert.Equal(("CT-AGRO A", "1/2", "AGRO A", "BANCO RURAL", "00111222000133", "CUSTEIO", "SÍTIO ALEGRE", "M-123", 10500m, 5250m, new DateTime(2060, 3, 9)),
                             (lida.NumeroDoContrato, lida.NumeroParcela, lida.NomeDaEmpresa, lida.NomeDoFornecedor, lida.CnpjDoFornecedor, lida.NomeDaCategoria,
                              lida.NomeDoImovel, lida.MatriculaDoImovel, lida.ValorTotalDaContaAPagar, lida.ValorPago, lida.DataPagamento.Value));
                filtro.IsIncluirQualquerEmpresa = true;
                filtro.IsIncluirQualquerFornecedor = false;
                filtro.IdsFornecedores.Add(banco.Id);
                filtro.PeriodoDeVencimento = new BasicPeriodoDTO(SqlDateTime.MinValue.Value, SqlDateTime.MaxValue.Value);
                Assert.Equal(new[] { ("CT-AGRO A", "1/2"), ("CT-AGRO B", "1/1"), ("CT-AGRO A", "2/2") },
                             new RelatorioDeFinanciamentosReader().GeraRelatorio(filtro).Parcelas.Where(p => p.IdFornecedor == banco.Id).Select(p => (p.NumeroDoContrato, p.NumeroParcela)).ToArray());
            });
        }

        /// <summary>
        /// Open payables of incoming invoices: a paid one and one of no invoice stay out; the bank
        /// account is the supplier's latest and the advances count over the CNPJ root.
        /// </summary>
        [Fact]
        public void I6_contas_a_pagar_de_notas_em_aberto_com_conta_bancaria_e_adiantamentos_da_raiz_do_cnpj()
        {
            NumaTransacao(grava =>
            {
                var matriz = new ClienteFornecedorEntity { Nome = "INSUMOS SUL", Cnpj = "77888999000101", Ativo = true };
                var filial = new ClienteFornecedorEntity { Nome = "INSUMOS SUL FILIAL", Cnpj = "77888999000282", Ativo = true };
                var banco = new Banco { Codigo = "001", Nome = "BANCO DO BRASIL" };
                grava(new BasicEntity[] { matriz, filial, banco });
                Func<decimal, ContaAPagar> conta = valor => new ContaAPagar { IdFornecedor = matriz.Id, NumeroDocumento = "NF 55", NumeroParcela = "1", ValorPrincipal = valor, DataVencimento = new DateTime(2070, 5, 1) };
                var aberta = conta(1000m);
                var paga = conta(300m);
                var semNota = conta(700m);
                grava(new BasicEntity[] { aberta, paga, semNota,
                                          new ContaCorrenteDeClienteFornecedorEntity { IdClienteFornecedor = matriz.Id, IdBanco = banco.Id, CodigoAgencia = "1", Numero = "111" },
                                          new ContaCorrenteDeClienteFornecedorEntity { IdClienteFornecedor = matriz.Id, IdBanco = banco.Id, CodigoAgencia = "2", Numero = "222" },
                                          new Adiantamento { IdClienteFornecedor = filial.Id, Valor = 150m, Data = new DateTime(2070, 1, 1) },
                                          new Adiantamento { IdClienteFornecedor = matriz.Id, Valor = 50m, Data = new DateTime(2070, 1, 2) } });
                grava(new BasicEntity[] { new IntegracaoDeNotaFiscalDeFornecedor { IdNotaFiscal = 9, IdObjeto = aberta.Id, TipoDeIntegracao = "CONTA A PAGAR", Valor = 1000m },
                                          new IntegracaoDeNotaFiscalDeFornecedor { IdNotaFiscal = 9, IdObjeto = paga.Id, TipoDeIntegracao = "CONTA A PAGAR", Valor = 300m },
                                          new PagamentoDeTituloEntity { IdContaAPagar = paga.Id, DataPagamento = new DateTime(2070, 4, 1), ValorPrincipal = 300m, ValorPago = 300m },
                                          new PagamentoDeTituloEntity { IdContaAPagar = aberta.Id, DataPagamento = new DateTime(2070, 4, 1), ValorPrincipal = 400m, ValorPago = 400m } });

                var lida = Assert.Single(new ContasAPagarIntegracaoReader().ListaContasAPagar(), c => c.IdFornecedor == matriz.Id);
                Assert.Equal((aberta.Id, 9, "INSUMOS SUL", "NF 55", 1000m, 600m, 200m, "001", "BANCO DO BRASIL", "2", "222"),
                             (lida.IdContaAPagar, lida.IdNotaFiscal, lida.NomeFornecedor, lida.NumeroDocumento, lida.ValorPrincipal, lida.ValorEmAberto,
                              lida.SaldoDeAdiantamentos, lida.CodigoBanco, lida.NomeBanco, lida.CodigoAgencia, lida.NumeroContaCorrente));
            });
        }
    }
}
