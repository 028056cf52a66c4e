using System;
using System.Collections.Generic;
using System.Linq;
using DataAccess.Context;
using DataAccess.Entity;
using DataAccess.Reader;
using Domain.entity;
using Xunit;

namespace Tests.IntegracaoAPI
{
    /// <summary>
    /// The readers of the integration and BI endpoints (issue 5), on rows written to
    /// TESTE_INTEGRACAO_API and dropped again by a rolled-back transaction.
    /// </summary>
    [Collection("IntegracaoAPI")]
    public class LeitoresDeIntegracaoTests
    {
        internal static void NumaTransacao(Action<Action<BasicEntity[]>> acao)
        {
            try
            {
                WorkingUnit.InitWithoutSession(BancoDeIntegracaoFixture.Banco);
                WorkingUnit.StartTransaction();
                var db = WorkingUnit.GetDb();
                acao(linhas =>
                {
                    foreach (var linha in linhas)
                        db.GetTable(linha.GetType()).InsertOnSubmit(linha);
                    db.SubmitChanges();
                });
            }
            finally
            {
                WorkingUnit.FinalizeWork();
            }
        }

        [Fact]
        public void I12_custos_agricolas_das_partidas_no_centro_de_custo_da_lavoura_do_ano_com_o_insumo_movimentado()
        {
            NumaTransacao(grava =>
            {
                var ano = new AnoAgricolaEntity { AnoFormatado = "2024/2025", DataInicial = new DateTime(2024, 7, 1), DataFinal = new DateTime(2025, 6, 30) };
                var outroAno = new AnoAgricolaEntity { AnoFormatado = "2025/2026", DataInicial = new DateTime(2025, 7, 1), DataFinal = new DateTime(2026, 6, 30) };
                var fazenda = new Fazenda { IdEmpresa = 1, Nome = "Fazenda Boa Vista", IdUnidadeDeNegocio = 1, Ativa = 1 };
                var soja = new CulturaEntity { Nome = "SOJA", Ativo = true };
                var insumos = new ContaContabilEntity { Nome = "FERTILIZANTES", Classificacao = "3.1.01", CodigoReduzido = 3101, Grau = 5 };
                var estoque = new ContaContabilEntity { Nome = "ESTOQUE DE INSUMOS", Classificacao = "1.1.04", CodigoReduzido = 1104, Grau = 5 };
                grava(new BasicEntity[] { ano, outroAno, fazenda, soja, insumos, estoque });
                var talhao = new Talhao { IdAnoAgricola = ano.Id, IdFazenda = fazenda.Id, Codigo = "T1", Nome = "Norte", AreaUtil = 40m };
                var grupo = new GrupoDeEstoqueEntity { Nome = "INSUMOS", IdContaContabil = estoque.Id };
                grava(new BasicEntity[] { talhao, grupo });
                var adubo = new ItemDeEstoqueEntity { Nome = "ADUBO 04-14-08", Ativo = true, IdTipo = 1, IdUnidade = 1, IdGrupoDeEstoque = grupo.Id };
                var lavoura = new Lavoura { IdAnoAgricola = ano.Id, Safra = "VERÃO", IdFazenda = fazenda.Id, IdTalhao = talhao.Id, IdCentroDeCusto = 77,
                                            Area = 38.5m, IdCultura = soja.Id, IdEmpresa = 1, Situacao = true };
                grava(new BasicEntity[] { adubo, lavoura });
                var retirada = new MovimentoDeEstoque { IdItem = adubo.Id, IdLocal = 1, IdUsuario = 1, DataReferencia = new DateTime(2024, 10, 1), DataEHora = DateTime.Now,
                                                        Natureza = "SAIDA", Quantidade = 10m, Valor = 1500m, Origem = "Integração", IdUnidadeDeMedida = 1, Multiplo = 1,
                                                        NumeroDeVolumes = 1, IdUnidadeDeVolume = 1 };
                grava(new BasicEntity[] { retirada });
                Func<int, bool, string, int, LancamentoContabilEntity> lancamento = (idAno, previsao, origem, idOrigem) => new LancamentoContabilEntity
                {
                    IdEmpresa = 1, IdAnoAgricola = idAno, DataReferencia = new DateTime(2024, 10, 1), Historico = "CUSTO", Origem = origem, IdOrigem = idOrigem, IsPrevisao = previsao
                };
                var daRetirada = lancamento(ano.Id, false, "MovimentoDeEstoque", retirada.Id);
                var manual = lancamento(ano.Id, false, "Manual", 1);
                var previsto = lancamento(ano.Id, true, "Manual", 2);
                var deOutroAno = lancamento(outroAno.Id, false, "Manual", 3);
                grava(new BasicEntity[] { daRetirada, manual, previsto, deOutroAno });
                grava(new BasicEntity[]
                {
                    new PartidaContabil { IdLancamento = daRetirada.Id, IdContaContabil = insumos.Id, IdCentroDeCusto = 77, ValorDebito = 1500m },
                    new PartidaContabil { IdLancamento = daRetirada.Id, IdContaContabil = estoque.Id, ValorCredito = 1500m },
                    new PartidaContabil { IdLancamento = manual.Id, IdContaContabil = insumos.Id, IdCentroDeCusto = 77, ValorCredito = 200m },
                    new PartidaContabil { IdLancamento = previsto.Id, IdContaContabil = insumos.Id, IdCentroDeCusto = 77, ValorDebito = 999m },
                    new PartidaContabil { IdLancamento = deOutroAno.Id, IdContaContabil = insumos.Id, IdCentroDeCusto = 77, ValorDebito = 888m }
                });

                var porEtapa = new BICustosAgricolasPorEtapaReader().ListaCustos().OrderBy(c => c.Valor).ToList();
                Assert.Equal(new[] { ("2024/2025", "VERÃO", "SOJA", "Fazenda Boa Vista", "Norte", 38.5m, "3.1.01", "FERTILIZANTES", (string)null, -200m),
                                     ("2024/2025", "VERÃO", "SOJA", "Fazenda Boa Vista", "Norte", 38.5m, "3.1.01", "FERTILIZANTES", "ADUBO 04-14-08", 1500m) },
                             porEtapa.Select(c => (c.AnoAgricola, c.Safra, c.Cultura, c.Fazenda, c.Talhao, c.Area, c.Classificacao, c.Conta, c.Insumo, c.Valor)).ToArray());
                Assert.All(porEtapa, c => Assert.Null(c.Variedade ?? c.Etapa ?? c.Operacao));
                var porFase = new BICustosAgricolasPorFaseReader().ListaCustos();
                Assert.Equal(new[] { -200m, 1500m }, porFase.Select(c => c.Valor).OrderBy(v => v).ToArray());
                Assert.All(porFase, c => Assert.Null(c.Fase));
            });
        }

        [Fact]
        public void I7_movimentos_do_periodo_com_conta_e_centro_de_custo_do_debito_e_a_lavoura_do_centro()
        {
            NumaTransacao(grava =>
            {
                var ano = new AnoAgricolaEntity { AnoFormatado = "2030/2031", DataInicial = new DateTime(2030, 7, 1), DataFinal = new DateTime(2031, 6, 30) };
                var fazenda = new Fazenda { IdEmpresa = 1, Nome = "Fazenda Recanto", IdUnidadeDeNegocio = 1, Ativa = 1 };
                var milho = new CulturaEntity { Nome = "MILHO", Ativo = true };
                var despesa = new ContaContabilEntity { Nome = "DEFENSIVOS", CodigoReduzido = 3102, Grau = 5 };
                var centro = new CentroDeCustoEntity { Nome = "LAVOURA MILHO T9", Ativo = true, IdUnidade = 1 };
                var usuario = new UsuarioEntity { Nome = "ALMOXARIFE", Senha = "X", IdPerfil = 1, Ativo = true };
                var local = new LocalDeArmazenagemEntity { Nome = "ALMOXARIFADO", Ativo = true, IdEmpresa = 1 };
                var grupo = new GrupoDeEstoqueEntity { Nome = "DEFENSIVOS", IdContaContabil = 1 };
                grava(new BasicEntity[] { ano, fazenda, milho, despesa, centro, usuario, local, grupo });
                var talhao = new Talhao { IdAnoAgricola = ano.Id, IdFazenda = fazenda.Id, Codigo = "T9", AreaUtil = 12m };
                var herbicida = new ItemDeEstoqueEntity { Nome = "HERBICIDA", Ativo = true, IdTipo = 1, IdUnidade = 1, IdGrupoDeEstoque = grupo.Id };
                grava(new BasicEntity[] { talhao, herbicida });
                var lote = new LoteDeEstoqueEntity { IdItemDeEstoque = herbicida.Id, Numero = "L-77" };
                grava(new BasicEntity[] { lote, new Lavoura { IdAnoAgricola = ano.Id, Safra = "SAFRINHA", IdFazenda = fazenda.Id, IdTalhao = talhao.Id, IdCentroDeCusto = centro.Id,
                                                                  Area = 11.5m, IdCultura = milho.Id, IdEmpresa = 1, Situacao = true } });
                Func<DateTime, MovimentoDeEstoque> movimento = data => new MovimentoDeEstoque
                {
                    IdItem = herbicida.Id, IdLocal = local.Id, IdLote = lote.Id, IdUsuario = usuario.Id, DataReferencia = data, DataEHora = DateTime.Now, Natureza = "SAIDA",
                    Historico = "RETIRADA", NumeroDocumento = "RM-5", Quantidade = 4m, Valor = 100m, Origem = "Integração", IdUnidadeDeMedida = 1, Multiplo = 1, NumeroDeVolumes = 1, IdUnidadeDeVolume = 1
                };
                var noPeriodo = movimento(new DateTime(2030, 9, 30, 17, 0, 0));
                var depois = movimento(new DateTime(2030, 10, 1));
                grava(new BasicEntity[] { noPeriodo, depois });
                var lancamento = new LancamentoContabilEntity { IdEmpresa = 1, IdAnoAgricola = ano.Id, DataReferencia = noPeriodo.DataReferencia, Historico = "RETIRADA", Origem = "MovimentoDeEstoque", IdOrigem = noPeriodo.Id };
                grava(new BasicEntity[] { lancamento });
                grava(new BasicEntity[] { new PartidaContabil { IdLancamento = lancamento.Id, IdContaContabil = 1, ValorCredito = 100m },
                                          new PartidaContabil { IdLancamento = lancamento.Id, IdContaContabil = despesa.Id, IdCentroDeCusto = centro.Id, ValorDebito = 100m } });

                var movimentos = new MovimentoDeEstoqueIntegracaoReader().ListaMovimentosDoPeriodo(new DateTime(2030, 9, 1), new DateTime(2030, 9, 30));
                var lido = Assert.Single(movimentos);
                Assert.Equal(("20300930", noPeriodo.Id, "SAIDA", "HERBICIDA", "DEFENSIVOS", "ALMOXARIFADO", "L-77", "RM-5", 4m, 25m, 100m, "ALMOXARIFE"),
                             (lido.DataReferencia, lido.IdMovimento, lido.Natureza, lido.Item.Nome, lido.Grupo.Nome, lido.LocalDeArmazenagem.Nome, lido.Lote, lido.Documento,
                              lido.Quantidade, lido.ValorUnitario, lido.ValorTotal, lido.Usuario));
                Assert.Equal(("DEFENSIVOS", "LAVOURA MILHO T9", "MILHO", "Fazenda Recanto", "T9", 11.5m),
                             (lido.Conta.Nome, lido.CentroDeCusto.Nome, lido.Cultura.Nome, lido.Fazenda.Nome, lido.Talhao.Codigo, lido.Area));
                var seguinte = Assert.Single(new MovimentoDeEstoqueIntegracaoReader().ListaMovimentosDoPeriodo(new DateTime(2030, 10, 1), new DateTime(2030, 10, 1)));
                Assert.Null(seguinte.Conta ?? (object)seguinte.CentroDeCusto ?? seguinte.Cultura);
            });
        }

        [Fact]
        public void I7_saldos_por_item_e_local_e_so_os_tipos_pedidos()
        {
            NumaTransacao(grava =>
            {
                var oficina = new LocalDeArmazenagemEntity { Nome = "OFICINA", Ativo = true, IdEmpresa = 1 };
                var grupo = new GrupoDeEstoqueEntity { Nome = "PEÇAS", IdContaContabil = 1 };
                grava(new BasicEntity[] { oficina, grupo });
                var filtro = new ItemDeEstoqueEntity { Nome = "FILTRO DE ÓLEO", Ativo = true, IdTipo = 3, IdUnidade = 1, IdGrupoDeEstoque = grupo.Id };
                var semente = new ItemDeEstoqueEntity { Nome = "SEMENTE", Ativo = true, IdTipo = 1, IdUnidade = 1, IdGrupoDeEstoque = grupo.Id };
                var zerado = new ItemDeEstoqueEntity { Nome = "CORREIA", Ativo = true, IdTipo = 3, IdUnidade = 1, IdGrupoDeEstoque = grupo.Id };
                grava(new BasicEntity[] { filtro, semente, zerado });
                Func<ItemDeEstoqueEntity, string, decimal, decimal, MovimentoDeEstoque> movimento = (item, natureza, quantidade, valor) => new MovimentoDeEstoque
                {
                    IdItem = item.Id, IdLocal = oficina.Id, IdUsuario = 1, DataReferencia = new DateTime(2031, 1, 5), DataEHora = DateTime.Now, Natureza = natureza,
                    Quantidade = quantidade, Valor = valor, Origem = "Ajuste", IdUnidadeDeMedida = 1, Multiplo = 1, NumeroDeVolumes = 1, IdUnidadeDeVolume = 1
                };
                grava(new BasicEntity[] { movimento(filtro, "ENTRADA", 10m, 300m), movimento(filtro, "SAIDA", 4m, 120m), movimento(semente, "ENTRADA", 50m, 1000m),
                                          movimento(zerado, "ENTRADA", 2m, 80m), movimento(zerado, "SAIDA", 2m, 80m) });

                var daOficina = new EstoqueIntegracaoReader().ListaEstoques().Where(e => e.IdLocalDeArmazenagem == oficina.Id).ToList();
                Assert.Equal(new[] { ("FILTRO DE ÓLEO", "Peça", "PEÇAS", 6m, 180m, 30m), ("SEMENTE", "Insumo", "PEÇAS", 50m, 1000m, 20m) },
                             daOficina.Select(e => (e.NomeDoItem, e.TipoDeEstoque, e.GrupoDeEstoque, e.Quantidade, e.Valor, e.CustoMedio)).ToArray());
                Assert.Equal(new[] { "FILTRO DE ÓLEO" }, new EstoqueIntegracaoReader().ListaEstoquesPorTipo(new List<int> { 3, 2 })
                                                            .Where(e => e.IdLocalDeArmazenagem == oficina.Id).Select(e => e.NomeDoItem).ToArray());
            });
        }

        [Fact]
        public void I5_I8_itens_do_imobilizado_e_manutencoes_do_periodo_com_valor_unitario()
        {
            NumaTransacao(grava =>
            {
                var categoria = new CategoriaDeImobilizado { Nome = "TRATORES", ConsomeCombustivel = true };
                var ano = new AnoAgricolaEntity { AnoFormatado = "2032/2033", DataInicial = new DateTime(2032, 7, 1), DataFinal = new DateTime(2033, 6, 30) };
                grava(new BasicEntity[] { categoria, ano });
                var trator = new ItemDeImobilizadoEntity { Descricao = "TRATOR 7200", CodigoDeFrota = "TR-01", IdCategoria = categoria.Id, IdEmpresa = 1, Ativo = true };
                grava(new BasicEntity[] { trator });
                Func<DateTime, decimal?, decimal?, ManutencaoDeAtivoFixoEntity> manutencao = (data, quantidade, valor) => new ManutencaoDeAtivoFixoEntity
                {
                    IdItemDeImobilizado = trator.Id, Data = data, IdAnoAgricola = ano.Id, TipoDeManutencao = "Corretiva", Especificacoes = "TROCA DE FILTROS",
                    Quantidade = quantidade, ValorLiquido = valor, NumeroOS = "OS-9"
                };
                grava(new BasicEntity[] { manutencao(new DateTime(2032, 8, 1), 3m, 150m), manutencao(new DateTime(2032, 8, 31), null, 80m), manutencao(new DateTime(2032, 9, 1), 1m, 10m) });

                var item = new ItemDeImobilizadoIntegracaoReader().ListaItens().Single(i => i.Id == trator.Id);
                Assert.Equal(("TRATOR 7200", "TR-01", "TRATORES", true), (item.Descricao, item.CodigoDeFrota, item.Categoria, item.Ativo));
                var manutencoes = new ManutencaoDeImobilizadoIntegracaoReader().ListaManutencoes(new DateTime(2032, 8, 1), new DateTime(2032, 8, 31));
                Assert.Equal(new[] { ("20320801", "TRATOR 7200", "TRATORES", "2032/2033", "TROCA DE FILTROS", 50m), ("20320831", "TRATOR 7200", "TRATORES", "2032/2033", "TROCA DE FILTROS", 0m) },
                             manutencoes.OrderBy(m => m.Data).Select(m => (m.Data, m.DescricaoDoBem, m.CategoriaDoBem, m.AnoDeCompetencia, m.Discriminacao, m.ValorUnitario)).ToArray());
            });
        }

        [Fact]
        public void I8_abastecimentos_do_periodo_com_bem_combustivel_local_e_valor_do_movimento()
        {
            NumaTransacao(grava =>
            {
                var posto = new LocalDeArmazenagemEntity { Nome = "POSTO", Ativo = true, IdEmpresa = 1 };
                var centro = new CentroDeCustoEntity { Nome = "FROTA", Ativo = true, IdUnidade = 1 };
                var diesel = new ItemDeEstoqueEntity { Nome = "ÓLEO DIESEL", Ativo = true, IdTipo = 2, IdUnidade = 1, IdGrupoDeEstoque = 1 };
                var trator = new ItemDeImobilizadoEntity { Descricao = "TRATOR 6110", CodigoDeFrota = "TR-02", IdEmpresa = 1, Ativo = true };
                grava(new BasicEntity[] { posto, centro, diesel, trator });
                Func<DateTime, AbastecimentoDeCombustivelEntity> abastecimento = data => new AbastecimentoDeCombustivelEntity
                {
                    DataReferencia = data, IdLocalDeArmazenagem = posto.Id, IdItemDeEstoque = diesel.Id, IdItemDeImobilizado = trator.Id, Quantidade = 100m, IdContaDebito = 1, IdCentroDeCusto = centro.Id
                };
                var noPeriodo = abastecimento(new DateTime(2034, 3, 31, 18, 0, 0));
                grava(new BasicEntity[] { noPeriodo, abastecimento(new DateTime(2034, 4, 1)) });
                grava(new BasicEntity[] { new MovimentoDeEstoque { IdItem = diesel.Id, IdLocal = posto.Id, IdUsuario = 1, DataReferencia = noPeriodo.DataReferencia, DataEHora = DateTime.Now,
                                                                   Natureza = "SAIDA", Quantidade = 100m, Valor = 550m, CustoMedio = 5.5m, Origem = "AbastecimentoDeCombustivel",
                                                                   IdOrigem = noPeriodo.Id, IdUnidadeDeMedida = 1, Multiplo = 1, NumeroDeVolumes = 1, IdUnidadeDeVolume = 1 } });

                var lido = Assert.Single(new AbastecimentoDeCombustivelIntegracaoReader().ListaAbastecimentos(new DateTime(2034, 3, 1), new DateTime(2034, 3, 31)));
                Assert.Equal((noPeriodo.Id, "20340331", "TR-02", "TRATOR 6110", "ÓLEO DIESEL", "POSTO", "FROTA", 100m, 5.5m, 550m),
                             (lido.IdAbastecimento, lido.Data, lido.CodigoDeFrota, lido.DescricaoDoBem, lido.Combustivel, lido.LocalDeArmazenagem, lido.CentroDeCusto,
                              lido.Quantidade, lido.CustoMedio, lido.ValorTotal));
            });
        }
    }
}
