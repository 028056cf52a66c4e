/*
 * Runs the service's JSON and CSV read routes over HTTP against rows each test commits through the
 * shared fixture, then checks names, values and derived totals. Every test writes in several Grava
 * calls because later rows need the ids that the earlier inserts set, for example Talhao needs
 * ano.Id and fazenda.Id. All tests share one database in the "IntegracaoAPI" collection and run
 * one at a time. Each test filters the answer to its own years, names, ids or dates, so rows
 * written by the other tests do not change its checks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using DataAccess.Context;
using DataAccess.DBView;
using DataAccess.Entity;
using DataAccess.Reader;
using DataTransfer.DTO;
using Domain.Administracao;
using Domain.entity;
using Xunit;
using static Tests.IntegracaoAPI.BancoDeIntegracaoFixture;

namespace Tests.IntegracaoAPI
{
    /// <summary>
    /// The JSON read jobs of IntegracaoAPIService over HTTP, on rows committed to
    /// TESTE_INTEGRACAO_API; each test keeps to its own years, dates and names.
    /// </summary>
    [Collection("IntegracaoAPI")]
    public class ConsultasTests
    {
        /// <summary>
        /// Origins are read with a session id, and profiles with the integrator's token.
        /// </summary>
        [Fact]
        public void origens_pelo_nome_com_a_sessao_e_perfis_com_o_token()
        {
            // The origins are written in reverse name order, so the check below also covers the
            // route's ordering.
            Grava(new OrigemDeIntegracaoEntity { Nome = "POWER BI" }, new OrigemDeIntegracaoEntity { Nome = "ERP CONTÁBIL" }, new PerfilEntity { Nome = "COMPRADOR" });
            // Creates a session on the test database for user 1. Its SessionId is the route
            // parameter for origins.
            var sessao = SessionController.CreateSession(BancoDeIntegracaoFixture.Banco, new UsuarioBO { Id = 1, Nome = "ADMINISTRADOR", IdPerfil = 1 }, new CredenciaisDeUsuario()).SessionId;
            // The whole list is compared. This holds only if these two are the only origins in the
            // database, returned in name order.
            Assert.Equal(new[] { "ERP CONTÁBIL", "POWER BI" }, Dados<List<OrigemDeIntegracaoDTO>>("/OrigensDeIntegracao/" + sessao).Select(o => o.Nome));
            // Contains is used because other profiles, such as the one with id 1 given to the
            // session user, can also be listed.
            Assert.Contains("COMPRADOR", Dados<List<PerfilDTO>>("/PerfisDeUsuarios/" + Token).Select(p => p.Nome));
        }

        /// <summary>
        /// A field of 40 ha on cost centre 88: its year's posted lines on that centre by DRE group
        /// and variable-cost type (a forecast line stays out), its harvest from the tickets.
        /// </summary>
        [Fact]
        public void despesas_e_balanco_da_lavoura_pelas_partidas_do_centro_de_custo_e_romaneios()
        {
            // The years 2040/2041 belong only to this test, and the expense check below filters on
            // them.
            var ano = new AnoAgricolaEntity { AnoFormatado = "2040/2041", DataInicial = new DateTime(2040, 7, 1), DataFinal = new DateTime(2041, 6, 30) };
            var fazenda = new Fazenda { IdEmpresa = 1, Nome = "Fazenda Aurora", IdUnidadeDeNegocio = 1, Ativa = 1 };
            var soja = new CulturaEntity { Nome = "SOJA", Ativo = true };
            // GrupoDoDRE places each account on a line of the balance. Only SEMENTES has a
            // TipoDeCustoVariavel, so ARRENDAMENTO counts as a fixed cost.
            var receita = new ContaContabilEntity { Nome = "VENDAS DE SOJA", CodigoReduzido = 41, Grau = 5, GrupoDoDRE = "RECEITA BRUTA" };
            var deducao = new ContaContabilEntity { Nome = "FUNRURAL", CodigoReduzido = 42, Grau = 5, GrupoDoDRE = "DEDUÇÕES DA RECEITA BRUTA" };
            var sementes = new ContaContabilEntity { Nome = "SEMENTES", CodigoReduzido = 31, Grau = 5, GrupoDoDRE = "CUSTOS", TipoDeCustoVariavel = "INSUMO" };
            var arrendamento = new ContaContabilEntity { Nome = "ARRENDAMENTO", CodigoReduzido = 32, Grau = 5, GrupoDoDRE = "CUSTOS" };
            Grava(ano, fazenda, soja, receita, deducao, sementes, arrendamento);
            // Written after the first Grava, because it needs ano.Id and fazenda.Id.
            var talhao = new Talhao { IdAnoAgricola = ano.Id, IdFazenda = fazenda.Id, Codigo = "T7", Nome = "Sul", AreaUtil = 40m };
            Grava(talhao);
            // Cost centre 88 is the same centre the entry lines below use. The area of 40 ha is
            // the divisor for productivity.
            var lavoura = new Lavoura { IdAnoAgricola = ano.Id, Safra = "VERÃO", IdFazenda = fazenda.Id, IdTalhao = talhao.Id, IdCentroDeCusto = 88, Area = 40m,
                                        IdCultura = soja.Id, IdEmpresa = 1, Situacao = true, DataDePlantioInicial = new DateTime(2040, 10, 1) };
            var plantio = Lancamento(new DateTime(2040, 10, 1), ano.Id);
            var venda = Lancamento(new DateTime(2041, 3, 1), ano.Id);
            // The third argument sets IsPrevisao. Its 999 on SEMENTES must be left out of both the
            // expenses and the balance.
            var previsto = Lancamento(new DateTime(2041, 3, 1), ano.Id, true);
            // The entries are committed before their lines, because Partida copies lancamento.Id.
            Grava(lavoura, plantio, venda, previsto);
            // The ticket's 120000 net weight becomes the field's production. The credit of -50000
            // on revenue is the sale.
            Grava(new RomaneioEntity { Data = new DateTime(2041, 2, 1), IdAnoAgricola = ano.Id, IdItemDeEstoque = 1, IdLavoura = lavoura.Id, PesoLiquidoDestino = 120000 },
                  Partida(plantio, sementes.Id, 20000m, 88), Partida(plantio, arrendamento.Id, 5000m, 88), Partida(venda, receita.Id, -50000m, 88),
                  Partida(venda, deducao.Id, 1000m, 88), Partida(previsto, sementes.Id, 999m, 88));

            // Ordered by account name, so the order below is ARRENDAMENTO, FUNRURAL, SEMENTES,
            // VENDAS DE SOJA.
            var despesas = Dados<List<BIDespesaDBView>>("/BI/Despesas/" + Token).Where(d => d.AnoAgricola == "2040/2041").OrderBy(d => d.Conta);
            // Values keep the debit/credit sign: the revenue credit comes back as -50000. Each
            // line carries its entry's date, 1 Oct 2040 for planting and 1 Mar 2041 for the sale.
            Assert.Equal(new[] { ("20401001", "ARRENDAMENTO", 5000m), ("20410301", "FUNRURAL", 1000m), ("20401001", "SEMENTES", 20000m), ("20410301", "VENDAS DE SOJA", -50000m) },
                         despesas.Select(d => (d.DataReferencia.ToString("yyyyMMdd"), d.Conta, d.Valor)));
            // Every expense row carries the season, crop, farm and plot name of the field on
            // centre 88.
            Assert.All(despesas, d => Assert.Equal(("VERÃO", "SOJA", "Fazenda Aurora", "Sul"), (d.Safra, d.Cultura, d.Fazenda, d.Talhao)));

            // Picked by IdLavoura, since other tests also write fields.
            var balanco = Assert.Single(Dados<List<BalancoDeLavouraDTO>>("/BI/BalancosDeLavouras/" + Token), b => b.IdLavoura == lavoura.Id);
            Assert.Equal(("2040/2041", "T7", "Fazenda Aurora", 40m), (balanco.AnoAgricola, balanco.CodigoDoTalhao, balanco.NomeDaFazenda, balanco.AreaDaLavoura));
            // Worked: productivity is 120000 / 40 = 3000. Net revenue is 50000 - 1000 = 49000.
            // Total cost is 20000 + 5000 = 25000. Contribution margin is 49000 - 20000 = 29000,
            // and net margin is 49000 - 25000 = 24000.
            Assert.Equal((120000m, 3000m, 50000m, 1000m, 49000m, 20000m, 5000m, 25000m, 29000m, 24000m),
                         (balanco.ProducaoDaLavoura, balanco.Produtividade, balanco.ReceitaBruta, balanco.DeducoesDasReceitas, balanco.ReceitaLiquida,
                          balanco.CustosVariaveis, balanco.CustosFixos, balanco.CustoTotal, balanco.MargemDeContribuicao, balanco.MargemLiquida));
            // The CSV route has no /BI prefix. Linha finds the single data line containing the
            // farm name and keys it by the header titles.
            var csv = Linha(Csv("/BalancosDeLavouras/" + Token), "Fazenda Aurora");
            // The planting date is written dd/MM/yyyy, and the unset final date is empty. The
            // margin is parsed, so its text form is not pinned.
            Assert.Equal(("2040/2041", "01/10/2040", "", "120000", 24000m), (csv["Ano"], csv["DataDePlantioInicial"], csv["DataDePlantioFinal"], csv["Producao"], decimal.Parse(csv["MargemLiquida"])));
        }

        /// <summary>
        /// Open payables of incoming invoices (a paid one stays out) with the supplier's latest bank
        /// account and the advances over its CNPJ root.
        /// </summary>
        [Fact]
        public void contas_a_pagar_de_notas_em_aberto_com_conta_bancaria_e_adiantamentos_da_raiz_do_cnpj()
        {
            // Both CNPJs share the root 77888999. The advance written on the branch must therefore
            // count for the head office's payable.
            var matriz = new ClienteFornecedorEntity { Nome = "INSUMOS SUL", Cnpj = "77888999000101", Ativo = true };
            var filial = new ClienteFornecedorEntity { Nome = "INSUMOS SUL FILIAL", Cnpj = "77888999000282", Ativo = true };
            var banco = new Banco { Codigo = "001", Nome = "BANCO DO BRASIL" };
            Grava(matriz, filial, banco);
            // Both payables share supplier, document, parcel and due date; only the principal
            // differs.
            Func<decimal, ContaAPagar> conta = valor => new ContaAPagar { IdFornecedor = matriz.Id, NumeroDocumento = "NF 55", NumeroParcela = "1", ValorPrincipal = valor, DataVencimento = new DateTime(2070, 5, 1) };
            var aberta = conta(1000m);
            var paga = conta(300m);
            // Two accounts on the same bank. The one written second, agency 2 number 222, is the
            // one expected back.
            Grava(aberta, paga, new ContaCorrenteDeClienteFornecedorEntity { IdClienteFornecedor = matriz.Id, IdBanco = banco.Id, CodigoAgencia = "1", Numero = "111" },
                  new ContaCorrenteDeClienteFornecedorEntity { IdClienteFornecedor = matriz.Id, IdBanco = banco.Id, CodigoAgencia = "2", Numero = "222" },
                  new Adiantamento { IdClienteFornecedor = filial.Id, Valor = 150m, Data = new DateTime(2070, 1, 1) });
            // The integration rows tie both payables to invoice 9. The payments settle the 300 one
            // in full and pay 400 of the 1000 one.
            Grava(new IntegracaoDeNotaFiscalDeFornecedor { IdNotaFiscal = 9, IdObjeto = aberta.Id, TipoDeIntegracao = "CONTA A PAGAR", Valor = 1000m },
                  new IntegracaoDeNotaFiscalDeFornecedor { IdNotaFiscal = 9, IdObjeto = paga.Id, TipoDeIntegracao = "CONTA A PAGAR", Valor = 300m },
                  new PagamentoDeTituloEntity { IdContaAPagar = paga.Id, DataPagamento = new DateTime(2070, 4, 1), ValorPrincipal = 300m, ValorPago = 300m },
                  new PagamentoDeTituloEntity { IdContaAPagar = aberta.Id, DataPagamento = new DateTime(2070, 4, 1), ValorPrincipal = 400m, ValorPago = 400m });

            // Single after filtering by supplier: the fully paid payable must be absent, and the
            // branch has no payables of its own.
            var lida = Assert.Single(Json<List<ContaAPagarIntegracaoDTO>>("/ContasAPagar/" + Token), c => c.IdFornecedor == matriz.Id);
            // Open value is 1000 - 400 = 600. The 150 comes from the branch's advance, found
            // through the CNPJ root.
            Assert.Equal((aberta.Id, 9, "INSUMOS SUL", "NF 55", 1000m, 600m, 150m, "001", "2", "222"),
                         (lida.IdContaAPagar, lida.IdNotaFiscal, lida.NomeFornecedor, lida.NumeroDocumento, lida.ValorPrincipal, lida.ValorEmAberto,
                          lida.SaldoDeAdiantamentos, lida.CodigoBanco, lida.CodigoAgencia, lida.NumeroContaCorrente));
        }

        /// <summary>
        /// The catalogs list active rows only; assets with their category.
        /// </summary>
        [Fact]
        public void cadastros_ativos_para_integradores()
        {
            // The category's name is expected on the asset read back below.
            var categoria = new CategoriaDeImobilizado { Nome = "TRATORES", ConsomeCombustivel = true };
            var empresa = new EmpresaEntity { Nome = "AGRO CATÁLOGO", CnpjCpf = "12345678000195", Ativa = true };
            var unidade = new UnidadeDeMedidaEntity { Abreviatura = "CX12", Nome = "CAIXA COM 12", IsAtiva = true, Multiplo = 12 };
            var grupo = new GrupoDeEstoqueEntity { Nome = "CATÁLOGO", IdContaContabil = 1 };
            // NORTE INATIVA (Ativo false) and CX6 (no IsAtiva set) must be left out of the active
            // lists.
            Grava(categoria, empresa, unidade, grupo, new ClienteFornecedorEntity { Nome = "PEÇAS NORTE", IsFornecedor = true, Ativo = true },
                  new ClienteFornecedorEntity { Nome = "NORTE INATIVA", IsFornecedor = true, Ativo = false }, new UnidadeDeMedidaEntity { Abreviatura = "CX6", Nome = "CAIXA COM 6", Multiplo = 6 },
                  new CulturaEntity { Nome = "TRIGO", Ativo = true }, new UnidadeDeNegocioEntity { Nome = "UNIDADE SUL", Ativa = true });
            // A second write, because these rows point at the ids of the category, company, unit
            // and group above.
            Grava(new ItemDeImobilizadoEntity { Descricao = "TRATOR 7200", CodigoDeFrota = "TR-01", IdCategoria = categoria.Id, IdEmpresa = empresa.Id, Ativo = true },
                  new ItemDeEstoqueEntity { Nome = "PARAFUSO", Ativo = true, IdTipo = 3, IdUnidade = unidade.Id, IdGrupoDeEstoque = grupo.Id },
                  new InscricaoEstadualEntity { IdEmpresa = empresa.Id, Nome = "SEDE", Numero = "123456789", Ativa = true });

            var item = Assert.Single(Json<List<ItemDeImobilizadoIntegracaoDTO>>("/ItensDoImobilizado/" + Token), i => i.Descricao == "TRATOR 7200");
            Assert.Equal(("TR-01", "TRATORES"), (item.CodigoDeFrota, item.Categoria));
            Assert.Equal("12345678000195", Assert.Single(Json<List<EmpresaIntegracaoDTO>>("/Empresas/" + Token), e => e.IdEmpresa == empresa.Id).CnpjCpf);
            // The supplier's name is taken from RazaoSocial or else NomeFantasia. Of the names
            // containing NORTE, only the active supplier may appear.
            Assert.Equal(new[] { "PEÇAS NORTE" }, Json<List<FornecedorIntegracaoDTO>>("/FornecedoresAtivos/" + Token).Select(f => f.RazaoSocial ?? f.NomeFantasia).Where(n => n.Contains("NORTE")));
            var parafuso = Assert.Single(Json<List<ItemDeEstoqueIntegracaoDTO>>("/ItensDeEstoqueAtivos/" + Token), i => i.Nome == "PARAFUSO");
            // The stock item nests its unit and stock group, resolved from IdUnidade and
            // IdGrupoDeEstoque.
            Assert.Equal(("CX12", "CATÁLOGO"), (parafuso.UnidadeDeMedida.Abreviatura, parafuso.GrupoDeEstoque.Nome));
            // Filtered to abbreviations starting with CX, so units from other tests do not count.
            Assert.Equal(new[] { "CX12" }, Json<List<UnidadeDeMedidaIntegracaoDTO>>("/UnidadesDeMedidaAtivas/" + Token).Select(u => u.Abreviatura).Where(a => a.StartsWith("CX")));
            Assert.Contains("TRIGO", Json<List<CulturaIntegracaoDTO>>("/Culturas/" + Token).Select(c => c.Nome));
            Assert.Contains("UNIDADE SUL", Json<List<CentroDeInvestimentoIntegracaoDTO>>("/CentrosDeInvestimentosAtivos/" + Token).Select(c => c.Nome));
            Assert.Equal("123456789", Assert.Single(Json<List<InscricaoEstadualIntegracaoDTO>>("/InscricoesEstaduaisAtivas/" + Token), i => i.IdEmpresa == empresa.Id).Numero);
        }

        /// <summary>
        /// Balances by item and place (a zeroed one stays out), parts only on their own route; a
        /// stock issue of the period with the account and cost centre of its entry's debit and the
        /// field of that centre. Dates are yyyyMMdd, both days in, at most 90 days apart.
        /// </summary>
        [Fact]
        public void saldos_por_item_e_local_e_movimentos_do_periodo_com_conta_centro_de_custo_e_lavoura()
        {
            // The year 2030 and the day 30 Sep 2030 belong only to this test, so the single-day
            // period below returns one movement.
            var ano = new AnoAgricolaEntity { AnoFormatado = "2030/2031", DataInicial = new DateTime(2030, 7, 1), DataFinal = new DateTime(2031, 6, 30) };
            var fazenda = new Fazenda { IdEmpresa = 1, Nome = "Fazenda Recanto", IdUnidadeDeNegocio = 1, Ativa = 1 };
            var despesa = new ContaContabilEntity { Nome = "DEFENSIVOS", CodigoReduzido = 3102, Grau = 5 };
            var centro = new CentroDeCustoEntity { Nome = "LAVOURA MILHO T9", Ativo = true, IdUnidade = 1 };
            var oficina = new LocalDeArmazenagemEntity { Nome = "OFICINA", Ativo = true, IdEmpresa = 1 };
            var grupo = new GrupoDeEstoqueEntity { Nome = "PEÇAS", IdContaContabil = 1 };
            Grava(ano, fazenda, despesa, centro, oficina, grupo);
            var talhao = new Talhao { IdAnoAgricola = ano.Id, IdFazenda = fazenda.Id, Codigo = "T9", AreaUtil = 12m };
            var filtro = new ItemDeEstoqueEntity { Nome = "FILTRO DE ÓLEO", Ativo = true, IdTipo = 3, IdUnidade = 1, IdGrupoDeEstoque = grupo.Id };
            var semente = new ItemDeEstoqueEntity { Nome = "SEMENTE", Ativo = true, IdTipo = 1, IdUnidade = 1, IdGrupoDeEstoque = grupo.Id };
            // CORREIA goes in 2 and out 2, so its zero balance must be left out.
            var zerado = new ItemDeEstoqueEntity { Nome = "CORREIA", Ativo = true, IdTipo = 3, IdUnidade = 1, IdGrupoDeEstoque = grupo.Id };
            Grava(talhao, filtro, semente, zerado);
            // Kept in a variable to set its document and, after the write, to link the entry to
            // its id.
            var retirada = Movimento(semente.Id, oficina.Id, "SAIDA", 4m, 100m, new DateTime(2030, 9, 30));
            retirada.NumeroDocumento = "RM-5";
            // The field uses the same cost centre as the debit below. Its area of 11.5, not the
            // plot's usable area of 12, is what is expected.
            Grava(new Lavoura { IdAnoAgricola = ano.Id, Safra = "SAFRINHA", IdFazenda = fazenda.Id, IdTalhao = talhao.Id, IdCentroDeCusto = centro.Id, Area = 11.5m, IdCultura = 1, IdEmpresa = 1, Situacao = true },
                  Movimento(filtro.Id, oficina.Id, "ENTRADA", 10m, 300m, new DateTime(2030, 9, 1)), Movimento(filtro.Id, oficina.Id, "SAIDA", 4m, 120m, new DateTime(2030, 9, 2)),
                  Movimento(semente.Id, oficina.Id, "ENTRADA", 54m, 1100m, new DateTime(2030, 9, 1)), retirada,
                  Movimento(zerado.Id, oficina.Id, "ENTRADA", 2m, 80m, new DateTime(2030, 9, 1)), Movimento(zerado.Id, oficina.Id, "SAIDA", 2m, 80m, new DateTime(2030, 10, 1)));
            // Origin "MovimentoDeEstoque" with the movement's id ties this entry to the stock
            // issue.
            var lancamento = Lancamento(retirada.DataReferencia, ano.Id, origem: "MovimentoDeEstoque", idOrigem: retirada.Id);
            Grava(lancamento);
            // Account 1 is credited, and DEFENSIVOS is debited on the centre. The route must take
            // the debit side's account and centre.
            Grava(Partida(lancamento, 1, -100m), Partida(lancamento, despesa.Id, 100m, centro.Id));

            var saldos = Json<List<EstoqueIntegracaoDTO>>("/Estoques/" + Token).Where(e => e.IdLocalDeArmazenagem == oficina.Id);
            // Worked: the filter holds 10 - 4 = 6 units worth 300 - 120 = 180, an average cost of
            // 30. The seed holds 54 - 4 = 50 units worth 1100 - 100 = 1000, an average cost of 20.
            // IdTipo 3 reads as "Peça" and 1 as "Insumo".
            Assert.Equal(new[] { ("FILTRO DE ÓLEO", "Peça", "PEÇAS", 6m, 180m, 30m), ("SEMENTE", "Insumo", "PEÇAS", 50m, 1000m, 20m) },
                         saldos.Select(e => (e.NomeDoItem, e.TipoDeEstoque, e.GrupoDeEstoque, e.Quantidade, e.Valor, e.CustoMedio)));
            // The parts route keeps only the IdTipo 3 item with a balance.
            Assert.Equal(new[] { "FILTRO DE ÓLEO" }, Json<List<EstoqueIntegracaoDTO>>("/EstoquesDePecas/" + Token).Where(e => e.IdLocalDeArmazenagem == oficina.Id).Select(e => e.NomeDoItem));

            // Same start and end day, so both bounds include that day.
            var lido = Assert.Single(Json<List<MovimentoDeEstoqueIntegracaoDTO>>($"/MovimentosDeEstoque/{Token}/20300930/20300930"));
            // The unit value is 100 / 4 = 25. The user name comes from IdUsuario 1, which the
            // Movimento helper sets.
            Assert.Equal(("20300930", retirada.Id, "SAIDA", "SEMENTE", "OFICINA", "RM-5", 4m, 25m, 100m, "ADMINISTRADOR"),
                         (lido.DataReferencia, lido.IdMovimento, lido.Natureza, lido.Item.Nome, lido.LocalDeArmazenagem.Nome, lido.Documento, lido.Quantidade, lido.ValorUnitario, lido.ValorTotal, lido.Usuario));
            Assert.Equal(("DEFENSIVOS", "LAVOURA MILHO T9", "Fazenda Recanto", "T9", 11.5m), (lido.Conta.Nome, lido.CentroDeCusto.Nome, lido.Fazenda.Nome, lido.Talhao.Codigo, lido.Area));
            // The zeroing issue on 1 Oct 2030 has no accounting entry, so its account is null.
            Assert.Null(Assert.Single(Json<List<MovimentoDeEstoqueIntegracaoDTO>>($"/MovimentosDeEstoque/{Token}/20301001/20301001")).Conta);
            // Unreadable, reversed, over 90 days: a 400 with the reason on .NET; Mono lacks WebFaultException, so there a 500.
            foreach (var periodo in new[] { "2030-09-01/20300930", "20300930/20300901", "20300101/20300930" })
                Assert.NotEqual(HttpStatusCode.OK, Chama($"/MovimentosDeEstoque/{Token}/{periodo}").Item1);
        }

        /// <summary>
        /// Fuel fill-ups of the period with the movement's value; asset maintenances (no route: read
        /// by their reader) with the unit value.
        /// </summary>
        [Fact]
        public void abastecimentos_do_periodo_com_valor_do_movimento_e_manutencoes_com_valor_unitario()
        {
            // POSTO, FROTA and TR-02 are names only this test writes, and the route's values are
            // checked against them.
            var posto = new LocalDeArmazenagemEntity { Nome = "POSTO", Ativo = true, IdEmpresa = 1 };
            var centro = new CentroDeCustoEntity { Nome = "FROTA", Ativo = true, IdUnidade = 1 };
            var diesel = new ItemDeEstoqueEntity { Nome = "ÓLEO DIESEL", Ativo = true, IdTipo = 2, IdUnidade = 1, IdGrupoDeEstoque = 1 };
            Grava(posto, centro, diesel);
            var trator = new ItemDeImobilizadoEntity { Descricao = "TRATOR 6110", CodigoDeFrota = "TR-02", IdEmpresa = 1, Ativo = true };
            Grava(trator);
            // The fill-ups differ only in date. Both debit account 1 on the FROTA centre.
            Func<DateTime, AbastecimentoDeCombustivelEntity> abastecimento = data => new AbastecimentoDeCombustivelEntity
            {
                DataReferencia = data, IdLocalDeArmazenagem = posto.Id, IdItemDeEstoque = diesel.Id, IdItemDeImobilizado = trator.Id, Quantidade = 100m, IdContaDebito = 1, IdCentroDeCusto = centro.Id
            };
            // 18:00 on the last day must still fall inside a period ending 20340331.
            var noPeriodo = abastecimento(new DateTime(2034, 3, 31, 18, 0, 0));
            // The 1 Apr fill-up lies outside March and must be left out.
            Grava(noPeriodo, abastecimento(new DateTime(2034, 4, 1)), new ManutencaoDeAtivoFixoEntity
            {
                IdItemDeImobilizado = trator.Id, Data = new DateTime(2034, 3, 1), IdAnoAgricola = 1, TipoDeManutencao = "Corretiva", Especificacoes = "TROCA DE FILTROS", Quantidade = 3m, ValorLiquido = 150m
            });
            // The value comes from this stock issue, linked by Origem and IdOrigem to the fill-up:
            // 100 × 5.5 = 550.
            var saida = Movimento(diesel.Id, posto.Id, "SAIDA", 100m, 550m, noPeriodo.DataReferencia);
            saida.Origem = "AbastecimentoDeCombustivel";
            saida.IdOrigem = noPeriodo.Id;
            saida.CustoMedio = 5.5m;
            Grava(saida);

            // Single, because only the 31 Mar fill-up falls in 1 to 31 Mar 2034.
            var lido = Assert.Single(Json<List<AbastecimentoDeCombustivelIntegracaoDTO>>($"/AbastecimentosDeCombustivel/{Token}/20340301/20340331"));
            Assert.Equal((noPeriodo.Id, "20340331", "TR-02", "ÓLEO DIESEL", "POSTO", "FROTA", 100m, 5.5m, 550m),
                         (lido.IdAbastecimento, lido.Data, lido.CodigoDeFrota, lido.Combustivel, lido.LocalDeArmazenagem, lido.CentroDeCusto, lido.Quantidade, lido.CustoMedio, lido.ValorTotal));
            // Read inside Le, between its init and finalize on the test database. The unit value
            // is 150 / 3 = 50.
            Assert.Equal(("TRATOR 6110", "TROCA DE FILTROS", 50m), Le(db => new ManutencaoDeImobilizadoIntegracaoReader().ListaManutencoes(new DateTime(2034, 3, 1), new DateTime(2034, 3, 31)))
                                                                      .Select(m => (m.DescricaoDoBem, m.Discriminacao, m.ValorUnitario)).Single());
        }
    }
}
