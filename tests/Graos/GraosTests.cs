/*
 * Tests grain, management accounting and livestock rules against the TESTE_GRAOS database.
 * BancoDeGraosFixture deletes only that database's files before CheckSchemas runs, and the
 * collection disables parallel runs. Most tests work through naUnidade, which opens a session-less
 * unit on the database, runs the work in a transaction and commits only when the work returns.
 * Tests seed rows directly through r.Db, or with raw SQL for MovimentoDeRebanho, and then read
 * them back through repositories, readers or a view. Four tests touch no database: they exercise
 * the duplicate check of RomaneioValidator and LancamentoContabilBO's balancing, merging and
 * validation in memory.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DataAccess.Context;
using DataAccess.Entity;
using DataTransfer.DTO;
using Domain.ContabilidadeGerencial;
using Domain.Graos;
using Xunit;

namespace Tests.Graos
{
    /// <summary>
    /// Recreates the database TESTE_GRAOS once per run; the collection runs alone, so no other
    /// fixture empties the databases' folder under it.
    /// </summary>
    public class BancoDeGraosFixture
    {
        public BancoDeGraosFixture()
        {
            Environment.CurrentDirectory = AppDomain.CurrentDomain.BaseDirectory;
            string pasta = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "BancosDeTeste");
            // Only files whose names start with TESTE_GRAOS are deleted, so the other test
            // databases in the folder stay.
            if (Directory.Exists(pasta))
                foreach (string arquivo in Directory.GetFiles(pasta, "TESTE_GRAOS*"))
                    File.Delete(arquivo);
            AppDataContext.CheckSchemas();
        }
    }

    [CollectionDefinition("Graos", DisableParallelization = true)]
    public class GraosCollection : ICollectionFixture<BancoDeGraosFixture>
    {
    }

    /// <summary>
    /// Rules of grain storage, management accounting and livestock allocation.
    /// </summary>
    [Collection("Graos")]
    public class GraosTests
    {
        private const string Banco = "TESTE_GRAOS";

        /// <summary>
        /// Each call is a separate unit and transaction. When trabalho throws, CommitTransaction is
        /// skipped and the exception reaches the test, while FinalizeWork still runs in finally.
        /// The tests that expect an exception rely on this.
        /// </summary>
        private static T naUnidade<T>(Func<Repositorio, T> trabalho)
        {
            try
            {
                WorkingUnit.InitWithoutSession(Banco);
                WorkingUnit.StartTransaction();
                var resultado = trabalho(new Repositorio());
                WorkingUnit.CommitTransaction();
                return resultado;
            }
            finally
            {
                WorkingUnit.FinalizeWork();
            }
        }

        /// <summary>
        /// The side a leg does not use is left null, so a leg is a debit or a credit according to
        /// which value is set.
        /// </summary>
        private static LancamentoContabilBO.Partida partida(int conta, decimal? debito, decimal? credito) =>
            new LancamentoContabilBO.Partida { IdContaContabil = conta, ValorDebito = debito, ValorCredito = credito };

        [Fact]
        public void NotaFiscalDeOrigemSoColideNoMesmoAnoAgricola()
        {
            var romaneios = new List<RomaneioBO> { new RomaneioBO { InscricaoEstadual = "123", NumeroNotaFiscalOrigem = "55", IdAnoAgricola = 1 } };
            var documentos = new DocumentosDeRomaneioDTO { InscricaoEstadual = "123", NumeroNotaFiscalOrigem = "55", IdAnoAgricola = 2 };
            // Same state registration and invoice number but a different agricultural year (2
            // against 1), so no exception is thrown.
            new RomaneioValidator().VerificaDuplicidades(documentos, romaneios);

            documentos.IdAnoAgricola = 1;
            var erro = Assert.Throws<Exception>(() => new RomaneioValidator().VerificaDuplicidades(documentos, romaneios));
            Assert.Contains("Nota Fiscal 55 já lançada!", erro.Message);
        }

        [Fact]
        public void AjusteDeDebitosPoeOsCentavosNaMaiorPartida()
        {
            var lancamento = new LancamentoContabilBO();
            lancamento.AdicionaPartida(partida(1, 50m, null));
            lancamento.AdicionaPartida(partida(2, 25m, null));
            lancamento.AdicionaPartida(partida(3, 25m, null));
            // The debits add up to 100. The 0.01 needed to reach 100.01 goes to the largest leg,
            // turning 50 into 50.01 and leaving both 25s as they were.
            lancamento.AjustaDebitos(100.01m);
            Assert.Equal(new[] { 50.01m, 25m, 25m }, lancamento.Debitos.Select(d => d.ValorDebito.Value));
        }

        [Fact]
        public void ConsolidacaoJuntaPartidasDoMesmoLadoEConta()
        {
            var lancamento = new LancamentoContabilBO();
            lancamento.AdicionaPartida(partida(1, 10m, null));
            lancamento.AdicionaPartida(partida(1, 15m, null));
            lancamento.AdicionaPartida(partida(1, null, 25m));
            // Both debits of account 1 (10 + 15) merge into one debit of 25. The credit of the
            // same account stays a separate leg, which leaves two legs.
            lancamento.ConsolidaPartidas();
            Assert.Equal(2, lancamento.Partidas.Count);
            Assert.Equal(25m, lancamento.Debitos.Single().ValorDebito);
        }

        [Fact]
        public void LancamentoQueNaoFechaERecusado()
        {
            var lancamento = new LancamentoContabilBO { DataReferencia = new DateTime(2026, 1, 5), IdEmpresa = 1, IdAnoAgricola = 1, Historico = "H", Origem = "Manual" };
            lancamento.AdicionaPartida(partida(1, 100m, null));
            lancamento.AdicionaPartida(partida(2, null, 99.99m));
            // 100 debited against 99.99 credited does not balance, so Valida throws.
            var erro = Assert.Throws<Exception>(() => lancamento.Valida());
            Assert.Contains("não fecha", erro.Message);
        }

        [Fact]
        public void LancamentoGravadoELidoComAsPartidas()
        {
            int idAno = naUnidade(r =>
            {
                var ano = AnoAgricolaBO.CriaPara(new DateTime(2030, 3, 1), 7);
                r.AnosAgricolas.SalvaAno(ano);
                r.SubmitChanges();
                return ano.Id;
            });
            // The accounts are inserted and submitted first so that their generated ids exist
            // before the legs refer to them.
            int id = naUnidade(r =>
            {
                var lancamento = new LancamentoContabilBO { Repositorio = r, DataReferencia = new DateTime(2030, 3, 1), IdEmpresa = 1, IdAnoAgricola = idAno, Historico = "H", Origem = "Romaneio", IdOrigem = 7, Valor = 10m };
                var contas = new[] { 11, 12 }.Select(codigo => new ContaContabilEntity { Nome = "C" + codigo, Classificacao = "1." + codigo, CodigoReduzido = codigo }).ToList();
                r.Db.GetTable<ContaContabilEntity>().InsertAllOnSubmit(contas);
                r.SubmitChanges();
                lancamento.AdicionaPartida(partida(contas[0].Id, 10m, null));
                lancamento.AdicionaPartida(partida(contas[1].Id, null, 10m));
                lancamento.Valida();
                r.LancamentosContabeis.Salva(lancamento);
                r.SubmitChanges();
                return lancamento.Id;
            });
            // The entry is looked up by its origin ("Romaneio") and origin id 7, not by its own
            // id.
            var lido = naUnidade(r => r.LancamentosContabeis.Consulta("Romaneio", 7));
            Assert.Equal(id, lido.Id);
            // Saving gives every leg the id of its entry.
            Assert.All(lido.Partidas, p => Assert.Equal(id, p.IdLancamento));
            Assert.Equal(2, lido.Partidas.Count);

            var bi = naUnidade(r => new DataAccess.Reader.BILancamentoContabilReader().ListaLancamentos(new DateTime(2030, 3, 1), new DateTime(2030, 3, 1)));
            // The BI reader gives the debit as a positive total and the credit as a negative one.
            // Ordered by reduced code, that is 10 for account 11 and -10 for account 12.
            Assert.Equal(new[] { 10m, -10m }, bi.Where(b => b.IdLancamento == id).OrderBy(b => b.CodigoReduzido).Select(b => b.ValorTotal));

            naUnidade(r => { r.LancamentosContabeis.Exclui(id); r.SubmitChanges(); return 0; });
            // After Exclui and a submit, the lookup by origin finds nothing and answers null.
            Assert.Null(naUnidade(r => r.LancamentosContabeis.Consulta("Romaneio", 7)));
        }

        [Fact]
        public void FaixasDePesoDeIngredientesVoltamComoForamGravadas()
        {
            var faixas = Newtonsoft.Json.JsonConvert.DeserializeObject<Domain.Racoes.FaixasDePesoDeIngredientesParaRacoesBO>(@"{""Faixas"":[{""PesoInicial"":0,""PesoFinal"":5}]}");
            naUnidade(r => { new DataAccess.Repository.FaixasDePesoDeIngredientesParaRacoesRepository().SalvaFaixas(faixas); r.SubmitChanges(); return 0; });
            // Saved past a service, so the cached parameters are dropped as the services do after commit.
            DataAccess.Cache.CacheProvider.RecuperaCache(Banco).ParametrosDeSistema = null;
            // Read in a new unit after the cache is cleared, so the bands come from the database.
            var lidas = naUnidade(r => new DataAccess.Repository.FaixasDePesoDeIngredientesParaRacoesRepository().ConsultaFaixas());
            // Faixas is read back as JSON-style nested values, so the value is indexed by name and
            // position and then cast.
            Assert.Equal(5, (int)lidas.Faixas["Faixas"][0]["PesoFinal"]);
        }

        [Fact]
        public void TicketDePesagemNumeradoPorBalancaEPesoVinculadoPelosMovimentos()
        {
            // Each weighing is submitted inside the Select, before the next one is numbered.
            // ToList runs the whole sequence inside this unit. Scales 8, 8 and 9 give ticket
            // numbers 1, 2 and 1.
            var tickets = naUnidade(r => new[] { 8, 8, 9 }.Select(balanca =>
            {
                var pesagem = new Domain.Estoques.PesagemBO { IdBalanca = balanca, DataEHoraDaEntrada = new DateTime(2026, 3, 10), PesoNaEntrada = 30000m };
                r.Pesagens.SalvaPesagem(pesagem);
                r.SubmitChanges();
                return pesagem;
            }).ToList());
            Assert.Equal(new[] { 1, 2, 1 }, tickets.Select(t => t.NumeroDoTicket));
            naUnidade(r =>
            {
                // Two incoming movements of 25000 and 500 point at the first ticket of scale 8
                // through IdPesagem.
                foreach (var (natureza, quantidade, idOrigem) in new[] { ("ENTRADA", 25000m, 1), ("ENTRADA", 500m, 2) })
                    r.Db.GetTable<Domain.entity.MovimentoDeEstoque>().InsertOnSubmit(new Domain.entity.MovimentoDeEstoque { IdItem = 1, IdLocal = 1, IdUsuario = 1, DataReferencia = DateTime.Today, DataEHora = DateTime.Now, Natureza = natureza, Quantidade = quantidade, Origem = "Romaneio", IdOrigem = idOrigem, IdPesagem = tickets[0].Id });
                r.SubmitChanges();
                return 0;
            });
            var lida = naUnidade(r => r.Pesagens.ConsultaPesagem(8, 1));
            // ConsultaPesagem takes the scale and the ticket number. It counts the two linked
            // movements and adds their weight: 25000 + 500 = 25500.
            Assert.Equal((2, 25500m), (lida.NumeroDeDocumentosVinculados, lida.PesoVinculadoEntrada));
        }

        [Fact]
        public void LotesParaRateioSaoOsPresentesEOsQueSairamHaMenosDe30Dias()
        {
            naUnidade(r =>
            {
                var local = new LocalDePecuariaEntity { Nome = "PASTO" };
                r.Db.GetTable<LocalDePecuariaEntity>().InsertOnSubmit(local);
                r.SubmitChanges();
                // Lot 71 never leaves, lot 72 leaves on 10/03/2026 and lot 73 on 10/01/2026. Every
                // lot enters on 01/12/2025.
                foreach (var (id, saida) in new[] { (71, (DateTime?)null), (72, new DateTime(2026, 3, 10)), (73, new DateTime(2026, 1, 10)) })
                {
                    r.Db.GetTable<LoteDeAnimaisEntity>().InsertOnSubmit(new LoteDeAnimaisEntity { Id = id, IdLocal = local.Id, Numero = "L" + id });
                    // A missing exit is mapped to DateTime.MinValue and then filtered out, so lot
                    // 71 gets an entry movement only.
                    foreach (var (data, natureza) in new[] { (new DateTime(2025, 12, 1), "ENTRADA"), (saida ?? DateTime.MinValue, "SAIDA") }.Where(m => m.Item1 > DateTime.MinValue))
                        r.Db.ExecuteCommand("INSERT INTO MovimentoDeRebanho (Data, IdEmpresa, IdLocal, IdLote, IdTipoDeMovimento, Natureza, NumeroDeAnimais) VALUES ({0}, 1, {1}, {2}, 1, {3}, 10)", data, local.Id, id, natureza);
                }
                r.SubmitChanges();
                return 0;
            });
            var lotes = naUnidade(r => new DataAccess.Reader.LocaisELotesParaRateioPecuarioReader().ListaLocaisELotes(new DateTime(2026, 3, 31)));
            // On 31/03/2026, lot 72 left 21 days earlier and lot 73 left 80 days earlier. Only
            // lots 71 and 72 are listed, in that order.
            Assert.Equal(new[] { "L71", "L72" }, lotes.Itens.Select(i => i.NumeroDoLote));
        }

        [Fact]
        public void RelatorioDeLotesDeIngredientesMostraOsQueEntraramNaFabricaNoPeriodo()
        {
            naUnidade(r =>
            {
                // The parameter names local 77, the local every movement below uses.
                r.Db.GetTable<ParametroDeSistemaEntity>().InsertOnSubmit(new ParametroDeSistemaEntity { Nome = "RACOES_ID_LOCAL_DE_ARMAZENAGEM", Valor = "77" });
                var item = new ItemDeEstoqueEntity { Nome = "MILHO", Ativo = true, IdTipo = 1, IdUnidade = 1, IdGrupoDeEstoque = 1 };
                r.Db.GetTable<ItemDeEstoqueEntity>().InsertOnSubmit(item);
                r.SubmitChanges();
                foreach (var (numero, natureza, data, quantidade) in new[] { ("A", "ENTRADA", new DateTime(2026, 2, 1), 1000m), ("A", "SAIDA", new DateTime(2026, 2, 10), 300m), ("B", "ENTRADA", new DateTime(2026, 1, 5), 50m) })
                {
                    // The second movement of lot A finds the lot already saved. A lot whose Id is
                    // still 0 is new, so it is inserted and submitted to obtain its id.
                    var lote = r.Db.GetTable<LoteDeEstoqueEntity>().FirstOrDefault(l => l.Numero == numero) ?? new LoteDeEstoqueEntity { IdItemDeEstoque = item.Id, Numero = numero };
                    if (lote.Id == 0) { r.Db.GetTable<LoteDeEstoqueEntity>().InsertOnSubmit(lote); r.SubmitChanges(); }
                    r.Db.GetTable<Domain.entity.MovimentoDeEstoque>().InsertOnSubmit(new Domain.entity.MovimentoDeEstoque { IdItem = item.Id, IdLocal = 77, IdLote = lote.Id, IdUsuario = 1, DataReferencia = data, DataEHora = data, Natureza = natureza, Quantidade = quantidade, Origem = "Ajuste" });
                }
                r.SubmitChanges();
                return 0;
            });
            // The parameter was inserted outside a service, so the cached system parameters are
            // cleared before the report reads them.
            DataAccess.Cache.CacheProvider.RecuperaCache(Banco).ParametrosDeSistema = null;
            var relatorio = naUnidade(r => new DataAccess.Reader.RelatorioDeLotesIngredientesParaRacoesReader().QueryRelatorioCompleto(new DateTime(2026, 2, 1), new DateTime(2026, 2, 28)));
            var lote = Assert.Single(relatorio.Itens);
            // The report covers February only. Lot B entered in January and is left out. Lot A
            // shows its entry of 1000, its consumption of 300 and its first use on 10/02.
            Assert.Equal(("A", 1000m, 300m, (DateTime?)new DateTime(2026, 2, 10)), (lote.NumeroDoLote, lote.QuantidadeEntrada, lote.QuantidadeConsumida, lote.PrimeiroUso));

            naUnidade(r =>
            {
                // A batch of 1200 is produced on 10/02, and the outgoing movement below takes 300
                // of lot A into it.
                var batelada = new BateladaDeRacaoEntity { DataDeProducao = new DateTime(2026, 2, 10), NumeroDaBatelada = 1, IdItemDeEstoque = lote.IdItemDeEstoque, QuantidadeAProduzir = 1200m, QuantidadeProduzida = 1200m };
                r.Db.GetTable<BateladaDeRacaoEntity>().InsertOnSubmit(batelada);
                r.SubmitChanges();
                r.Db.GetTable<Domain.entity.MovimentoDeEstoque>().InsertOnSubmit(new Domain.entity.MovimentoDeEstoque { IdItem = lote.IdItemDeEstoque, IdLocal = 77, IdLote = lote.IdLote, IdUsuario = 1, DataReferencia = batelada.DataDeProducao, DataEHora = batelada.DataDeProducao, Natureza = "SAIDA", Quantidade = 300m, Origem = "ProducaoDeRacao", IdOrigem = batelada.Id });
                r.SubmitChanges();
                return 0;
            });
            // A second reading on the same reader (a lot without consumption) leaves the first one as it was.
            var consumo = naUnidade(r =>
            {
                var leitor = new DataAccess.Reader.ConsumoDeLoteDeIngredientesDeRacoesReader();
                // ListaConsumo(0) runs after the first call on the same reader. The checks below
                // compare only the first result.
                var primeiro = leitor.ListaConsumo(lote.IdLote);
                leitor.ListaConsumo(0);
                return primeiro;
            });
            // Lot A's 300 over the batch's 1200 gives a share of 0.25.
            Assert.Equal((0.25m, 300m), (Assert.Single(consumo.Itens).ParticipacaoNoProduto.Value, consumo.QuantidadeTotalUtilizada));
        }

        [Fact]
        public void ContaAReceberLigadaAoContratoPelaApropriacaoDosItensDaNota()
        {
            // Contract, note item and receivable are submitted first so that the apportionment can
            // use the generated ids of the item and the contract.
            var relacao = naUnidade(r =>
            {
                var contrato = new ContratoDeVendaDeGraosEntity { Numero = "CV-9" };
                var item = new ItemDeNotaFiscalDeSaidaEntity { IdNota = 900, Quantidade = 10m };
                r.Db.GetTable<ContratoDeVendaDeGraosEntity>().InsertOnSubmit(contrato);
                r.Db.GetTable<ItemDeNotaFiscalDeSaidaEntity>().InsertOnSubmit(item);
                r.Db.GetTable<Domain.entity.ContaAReceber>().InsertOnSubmit(new Domain.entity.ContaAReceber { IdEmpresa = 1, IdCliente = 1, IdAnoAgricola = 1, IdMoeda = 1, IdNotaFiscal = 900, NumeroParcela = 1, DataVencimento = DateTime.Today, DataFluxoDeCaixa = DateTime.Today, ValorPrincipal = 10m });
                r.SubmitChanges();
                r.Db.GetTable<ApropriacaoDeItemDeNotaFiscalDeSaidaAContratoDeVendaEntity>().InsertOnSubmit(new ApropriacaoDeItemDeNotaFiscalDeSaidaAContratoDeVendaEntity { IdItemDeNota = item.Id, IdContrato = contrato.Id, Quantidade = 10m });
                r.SubmitChanges();
                // The view connects the receivable to the contract through invoice 900: the
                // receivable's IdNotaFiscal and the apportioned item's IdNota.
                return r.Db.GetTable<DataAccess.DBView.RelacaoContaAReceberContratoDeVendaDeGraosDBView>().ToList();
            });
            Assert.Equal("CV-9", Assert.Single(relacao).NumeroDoContrato);
        }

        [Fact]
        public void CustoRecalculadoSubstituiAQuinzenaMasNaoAJaEnviadaParaFaturamento()
        {
            // Every call builds the same key (local 4, item 9, 2nd half of March 2026) with a
            // different cost.
            CustoDeArmazenagemBO novo(decimal valor) => new CustoDeArmazenagemBO { IdLocalDeArmazenagem = 4, IdItemDeEstoque = 9, Ano = 2026, Mes = 3, NumeroDaQuinzena = 2, CustoArmazenagem = valor };
            naUnidade(r => { r.CustosDeArmazenagem.SalvaCustos(new[] { novo(10m) }); r.SubmitChanges(); return 0; });
            naUnidade(r => { r.CustosDeArmazenagem.SalvaCustos(new[] { novo(12m) }); r.SubmitChanges(); return 0; });
            // The second save replaced the first, so a single row is left, with 12.
            var custo = naUnidade(r => r.CustosDeArmazenagem.ListaCustos(4, 9)).Single();
            Assert.Equal(12m, custo.CustoMonetario);

            // IdFaturavel = 1 marks the half-month as already sent for invoicing.
            naUnidade(r => { custo.IdFaturavel = 1; r.CustosDeArmazenagem.SalvaCustos(new[] { custo }); r.SubmitChanges(); return 0; });
            // No SubmitChanges is called here, so SalvaCustos itself throws.
            var erro = Assert.Throws<Exception>(() => naUnidade(r => { r.CustosDeArmazenagem.SalvaCustos(new[] { novo(15m) }); return 0; }));
            Assert.Contains("2ª quinzena de 03/2026 do local 4 já enviada para faturamento", erro.Message);
        }

        [Fact]
        public void LoteDeAnimaisRecebeOProximoIdEEAchadoPeloNumeroSemEspacosNemCaixa()
        {
            var (idLocal, idLote) = naUnidade(r =>
            {
                var local = new LocalDePecuariaEntity { Nome = "CURRAL" };
                r.Db.GetTable<LocalDePecuariaEntity>().InsertOnSubmit(local);
                r.SubmitChanges();
                var repositorio = new DataAccess.Repository.LoteDeAnimaisRepository();
                var lote = new LoteDeAnimaisBO { Repositorio = r };
                // The lot is saved as "Lx1". The lookup below passes " lX1 " with spaces and a
                // different case.
                lote.Atualiza(new LoteDeAnimaisDTO { IdLocal = local.Id, Numero = "Lx1" });
                repositorio.SalvaLote(lote);
                r.SubmitChanges();
                return (local.Id, lote.Id);
            });
            var lido = naUnidade(r => new DataAccess.Reader.LoteDeAnimaisReader().ConsultaLote(idLocal, " lX1 "));
            Assert.Equal((idLote, "CURRAL"), (lido.Id, lido.NomeDoLocal));
            // Deleting an id that is 1000 above the saved lot throws.
            Assert.Throws<Exception>(() => naUnidade(r => { new DataAccess.Repository.LoteDeAnimaisRepository().ExcluiLote(idLote + 1000); return 0; }));
        }

        [Fact]
        public void AnoAgricolaQueSobrepoeOutroERecusado()
        {
            // Saves the agricultural year for 01/08/2041. The year for 01/03/2042 below is refused
            // because the two coincide.
            naUnidade(r => { r.AnosAgricolas.SalvaAno(AnoAgricolaBO.CriaPara(new DateTime(2041, 8, 1), 7)); r.SubmitChanges(); return 0; });
            var erro = Assert.Throws<Exception>(() => naUnidade(r => { r.AnosAgricolas.SalvaAno(AnoAgricolaBO.CriaPara(new DateTime(2042, 3, 1), 1)); return 0; }));
            Assert.Contains("coincide", erro.Message);
        }

        [Fact]
        public void TabelaDeCustosUsadaEmContratoNaoPodeSerExcluida()
        {
            int idTabela = naUnidade(r =>
            {
                var tabela = new TabelaDeCustosDeRecepcaoBO { Repositorio = r };
                tabela.Atualiza(new TabelaDeCustosDeRecepcaoDTO { Nome = "SOJA", IdItemDeEstoque = 5, Ativa = true, Faixas = { new TabelaDeCustosDeRecepcaoDTO.Faixa { Umidade = 14m, CustoPorTonelada = 8m } } });
                r.TabelasDeCustosDeRecepcao.SalvaTabela(tabela);
                r.SubmitChanges();
                // Contract 3 uses the table through one of its products.
                r.Db.GetTable<ProdutoDeContratoDeArmazenagemEntity>().InsertOnSubmit(new ProdutoDeContratoDeArmazenagemEntity { IdContrato = 3, IdItemDeEstoque = 5, IdTabelaDeCustosDeRecepcao = tabela.Id });
                r.SubmitChanges();
                return tabela.Id;
            });
            Assert.Equal(14m, naUnidade(r => r.TabelasDeCustosDeRecepcao.Consulta(idTabela)).Faixas.Single().Umidade);
            var erro = Assert.Throws<Exception>(() => naUnidade(r => { r.TabelasDeCustosDeRecepcao.ExcluiTabela(idTabela); return 0; }));
            // The refusal names the contract that uses the table.
            Assert.Contains("contratos de armazenagem 3", erro.Message);
        }

        [Fact]
        public void RateioPorCapacidadeDivideOCentroEntreOsLotesDoLocal()
        {
            var lancamentos = naUnidade(r =>
            {
                // Two destination centres with capacities 100 and 300, plus an origin centre with
                // no capacity.
                var centros = new[] { 100m, 300m }.Select(c => new CentroDeCustoEntity { Nome = "C", Tipo = "Pecuária", Ativo = true, IdUnidade = 1, Capacidade = c }).ToList();
                var origem = new CentroDeCustoEntity { Nome = "O", Tipo = "Pecuária", Ativo = true, IdUnidade = 1 };
                r.Db.GetTable<CentroDeCustoEntity>().InsertAllOnSubmit(centros.Concat(new[] { origem }));
                var ano = AnoAgricolaBO.CriaPara(new DateTime(2050, 3, 1), 1);
                r.AnosAgricolas.SalvaAno(ano);
                r.SubmitChanges();
                // Centre 0 has lots 1 and 2 as destinations, and centre 1 has one destination on
                // local 2 with no lot.
                var rateio = new RateioPecuarioDTO
                {
                    IdAnoAgricola = ano.Id, DataReferencia = new DateTime(2050, 3, 31), Metodo = "Capacidade",
                    Origens = { new RateioPecuarioDTO.OrigemDTO { IdEmpresa = 1, IdCentroDeCusto = origem.Id, IdConta = 9, ValorARatear = 1000m } },
                    Destinos =
                    {
                        new RateioPecuarioDTO.DestinoDTO { IdCentroDeCusto = centros[0].Id, IdLocal = 1, IdLote = 1 },
                        new RateioPecuarioDTO.DestinoDTO { IdCentroDeCusto = centros[0].Id, IdLocal = 1, IdLote = 2 },
                        new RateioPecuarioDTO.DestinoDTO { IdCentroDeCusto = centros[1].Id, IdLocal = 2 }
                    }
                };
                return new RateioPecuarioService(r).Executa(rateio);
            });
            var lancamento = lancamentos.Single();
            // The 1000 is split 100:300 between the centres, giving 250 and 750. Centre 0's 250 is
            // then halved between its two lots, giving 125 and 125.
            Assert.Equal(new[] { 125m, 125m, 750m }, lancamento.Debitos.Select(d => d.ValorDebito.Value));
            // The origin centre gets a single credit for the whole 1000.
            Assert.Equal(1000m, lancamento.Creditos.Single().ValorCredito);
        }
    }
}
