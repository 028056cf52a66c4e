/*
 * Covers the packing-house rules against their own test database through a class fixture and a
 * naUnidade helper. That helper runs each step in its own committed transaction. Most tests seed
 * rows straight into the context's tables, call a service, repository or business object, and
 * assert on what a later unit reads back. The prize-band test alone runs without the database. The
 * cases cover relaunched and refused packer targets, split production targets, reduced prize
 * bands, processes with events, discard totals, the daily ranking, the cost-centre pool, delivery
 * confirmation, technical sheets and production-order cost.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DataAccess.Context;
using DataAccess.Entity;
using DataAccess.Reader;
using DataAccess.Repository;
using DataTransfer.DTO;
using Domain.Administracao;
using Domain.Packing;
using Tests.Framework;
using Xunit;

namespace Tests.Packing
{
    /// <summary>
    /// Rules of the packing house: packer and production targets, prize bands, processes.
    /// </summary>
    public class PackingTests : IClassFixture<BancoDeTesteFixture>
    {
        private const string Banco = "TESTE_PACKING";

        /// <summary>
        /// Start, run, commit, and finalize in finally, so a throwing step still releases the unit
        /// and its exception reaches Assert.Throws.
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
        /// Inserts a packer in packing house 1 and returns its new id. A null employee id marks an
        /// outsourced packer, as the refusal test below shows.
        /// </summary>
        private static int embaladeira(string nome, int? idFuncionario) => naUnidade(r =>
        {
            var entity = new EmbaladeiraEntity { Nome = nome, IdPackingHouse = 1, IdFuncionario = idFuncionario };
            r.Db.GetTable<EmbaladeiraEntity>().InsertOnSubmit(entity);
            r.SubmitChanges();
            return entity.Id;
        });

        [Fact]
        public void MetasDeEmbaladeirasRelancadasAtualizamOsDiasJaLancados()
        {
            int id = embaladeira("MARIA", 10);
            // The start carries an afternoon time and the id list repeats the packer. The
            // read-back still holds exactly one target per day, each at midnight, so the launch
            // works on dates and collapses repeated ids.
            var lancamento = new LancamentoDeMetasDeEmbaladeirasDTO { DataInicial = new DateTime(2026, 3, 1, 15, 0, 0), DataFinal = new DateTime(2026, 3, 2), IdsEmbaladeiras = new List<int> { id, id }, ProducaoKg = 500 };
            naUnidade(r => { new MetaDeEmbaladeiraService(r).Lanca(lancamento); return 0; });
            // Launching again over the same two days with 650 updates the existing rows instead of
            // adding more: the read still returns two targets, both at 650.
            lancamento.ProducaoKg = 650;
            naUnidade(r => { new MetaDeEmbaladeiraService(r).Lanca(lancamento); return 0; });

            var metas = naUnidade(r => r.MetasDeEmbaladeiras.ListaMetas(new[] { id }, new DateTime(2026, 1, 1), new DateTime(2026, 12, 31)));
            Assert.Equal(new[] { new DateTime(2026, 3, 1), new DateTime(2026, 3, 2) }, metas.Select(m => m.DataDeReferencia).OrderBy(d => d));
            Assert.All(metas, m => Assert.Equal(650m, m.ProducaoKg));
        }

        [Fact]
        public void MetasRecusadasParaTerceirizadaEPeriodoInvalido()
        {
            int propria = embaladeira("ANA", 11), terceirizada = embaladeira("JOANA", null);
            var lancamento = new LancamentoDeMetasDeEmbaladeirasDTO { DataInicial = new DateTime(2026, 4, 1), DataFinal = new DateTime(2026, 4, 1), IdsEmbaladeiras = new List<int> { propria, terceirizada }, ProducaoKg = 100 };
            // Mixing an own and an outsourced packer refuses the whole launch and names the
            // outsourced packer. Nothing is saved for the own packer either, as the empty read
            // below shows.
            var erro = Assert.Throws<Exception>(() => naUnidade(r => { new MetaDeEmbaladeiraService(r).Lanca(lancamento); return 0; }));
            Assert.Equal("Embaladeiras terceirizadas não têm metas: JOANA", erro.Message);
            // Giving the outsourced packer an employee id through Atualiza, with the timestamp
            // just read, turns it into an own packer, and the reader then returns the new id.
            naUnidade(r => { var joana = r.Embaladeiras.ConsultaEmbaladeira(terceirizada); joana.Atualiza(new EmbaladeiraDTO { Nome = "JOANA", IdPackingHouse = 1, IdFuncionario = 12, TimeStamp = joana.TimeStamp }); r.Embaladeiras.SalvaEmbaladeira(joana); r.SubmitChanges(); return 0; });
            Assert.Equal(12, naUnidade(r => new EmbaladeiraReader().ConsultaEmbaladeira(terceirizada)).IdFuncionario);
            Assert.Empty(naUnidade(r => r.MetasDeEmbaladeiras.ListaMetas(new[] { propria }, new DateTime(2026, 4, 1), new DateTime(2026, 4, 1))));

            lancamento.IdsEmbaladeiras = new List<int> { propria };
            // The end is set 366 days after the start, and the refusal shows that this gap already
            // exceeds the allowed period.
            lancamento.DataFinal = lancamento.DataInicial.AddDays(366);
            Assert.Equal("O período não pode ter mais de 366 dias!", Assert.Throws<Exception>(() => naUnidade(r => { new MetaDeEmbaladeiraService(r).Lanca(lancamento); return 0; })).Message);
        }

        [Fact]
        public void MetaDeProducaoNovaDivideAQueACobreEExcluiAsContidas()
        {
            // Seeds a target covering the whole month and a shorter one inside it. They are saved
            // together so both get ids.
            var ids = naUnidade(r =>
            {
                var cobre = new MetaDeProducaoPackingBO { DataInicial = new DateTime(2027, 1, 1), DataFinal = new DateTime(2027, 1, 31), ProducaoKg = 900 };
                var contida = new MetaDeProducaoPackingBO { DataInicial = new DateTime(2027, 1, 12), DataFinal = new DateTime(2027, 1, 14), ProducaoKg = 300 };
                r.MetasDeProducaoPacking.SalvaMetas(new[] { cobre, contida });
                r.SubmitChanges();
                return new[] { cobre.Id, contida.Id };
            });
            naUnidade(r =>
            {
                var nova = new MetaDeProducaoPackingBO { DataInicial = new DateTime(2027, 1, 10), DataFinal = new DateTime(2027, 1, 20), ProducaoKg = 1000 };
                // AjustaPeriodos runs before SalvaMeta. The new target for days 10 to 20 cuts the
                // covering target into days 1 to 9, which keeps its id, and days 21 to 31, also at
                // 900 kg. The target for days 12 to 14 lies wholly inside and is deleted.
                new MetaDeProducaoPackingService(r).AjustaPeriodos(nova);
                r.MetasDeProducaoPacking.SalvaMeta(nova);
                r.SubmitChanges();
                return 0;
            });

            var metas = naUnidade(r => r.MetasDeProducaoPacking.ListaMetas().Where(m => m.DataInicial.Year == 2027).OrderBy(m => m.DataInicial).ToList());
            Assert.Equal(new[] { (1, 9, 900m), (10, 20, 1000m), (21, 31, 900m) }, metas.Select(m => (m.DataInicial.Day, m.DataFinal.Day, m.ProducaoKg)));
            Assert.Equal(ids[0], metas[0].Id);
            Assert.DoesNotContain(metas, m => m.Id == ids[1]);
            // Deleting the removed target again fails with the not-found message, so it is gone
            // from the table rather than merely filtered out of the list.
            Assert.Equal("Meta de produção não encontrada!", Assert.Throws<Exception>(() => naUnidade(r => { r.MetasDeProducaoPacking.ExcluiMeta(ids[1]); return 0; })).Message);
        }

        [Fact]
        public void FaixasDePremiacaoReduzidasParaMetaAbaixoDaPrimeiraFaixa()
        {
            // The bands are added out of order, yet the results come back ordered by starting kg.
            var politica = new PoliticaDePremiacaoEmbaladeirasBO();
            politica.FaixasDePremiacao.AddRange(new[]
            {
                new PoliticaDePremiacaoEmbaladeirasBO.FaixaDePremiacaoBO { ProducaoInicialKg = 1500, ProducaoFinalKg = 2000, ValorPremioPorKg = 0.02m },
                new PoliticaDePremiacaoEmbaladeirasBO.FaixaDePremiacaoBO { ProducaoInicialKg = 1000, ProducaoFinalKg = 1500, ValorPremioPorKg = 0.01m },
                new PoliticaDePremiacaoEmbaladeirasBO.FaixaDePremiacaoBO { ProducaoInicialKg = 2000, ProducaoFinalKg = 3000, ValorPremioPorKg = 0.03m },
            });
            // The expected values match the bands from 1500 kg upward scaled by target/1500, with
            // their prizes kept and the 1000 kg band dropped. A target of 750 gives 750–1000 at
            // 0.02 and 1000–1500 at 0.03, and 1200 gives starts 1200 and 1600. A target of 1500
            // leaves all three bands as they were.
            var reduzidas = politica.FaixasParaAMeta(750);
            Assert.Equal(new[] { (750m, 1000m, 0.02m), (1000m, 1500m, 0.03m) }, reduzidas.Select(f => (f.ProducaoInicialKg, f.ProducaoFinalKg, f.ValorPremioPorKg)));
            Assert.Equal(new[] { 1200m, 1600m }, politica.FaixasParaAMeta(1200).Select(f => f.ProducaoInicialKg));
            Assert.Equal(new[] { 1000m, 1500m, 2000m }, politica.FaixasParaAMeta(1500).Select(f => f.ProducaoInicialKg));
        }

        [Fact]
        public void ProcessoGravadoComEventosLidoPelaVisaoEExclusaoDeInexistenteRecusada()
        {
            // Process and event ids come from the repository's next-id calls before saving, so
            // each event can carry the process id when it is built.
            int idProcesso = naUnidade(r =>
            {
                var repositorio = new ProcessoRepository();
                var processo = new ProcessoBO { Id = repositorio.ProximoIdDeProcesso(), Origem = "Ordem de compra", IdOrigem = 7, Operacao = "APROVAÇÃO", Situacao = "Pendente" };
                processo.AdicionaEventos(new[]
                {
                    new ProcessoBO.EventoBO { Id = repositorio.ProximoIdDeEvento(), IdProcesso = processo.Id, IdUsuario = 1, DataEHora = new DateTime(2026, 5, 1, 8, 0, 0), Dados = "criado" },
                    new ProcessoBO.EventoBO { Id = repositorio.ProximoIdDeEvento(), IdProcesso = processo.Id, IdUsuario = 1, DataEHora = new DateTime(2026, 5, 2, 9, 0, 0), Dados = "revisto" },
                });
                repositorio.SalvaProcesso(processo);
                r.SubmitChanges();
                return processo.Id;
            });

            var pendente = naUnidade(r => new ProcessoRepository().ConsultaProcessoPendente("Ordem de compra", 7));
            Assert.Equal(2, pendente.Eventos.Count());
            // The reader's creation and update times match the earliest and latest event times.
            // With user 1 on both events, the updating user reads as that user's name.
            var lido = naUnidade(r => new ProcessoReader().ConsultaProcesso(idProcesso));
            Assert.Equal(new DateTime(2026, 5, 1, 8, 0, 0), lido.DataEHoraCriacao);
            Assert.Equal(new DateTime(2026, 5, 2, 9, 0, 0), lido.DataEHoraAtualizacao);
            Assert.Equal("ADMINISTRADOR", lido.UsuarioAtualizacao.Nome);
            Assert.Equal(2, lido.Eventos.Count);

            // Deleting an id that was never saved fails with a message that includes that id.
            var erro = Assert.Throws<Exception>(() => naUnidade(r => { new ProcessoRepository().ExcluiProcesso(idProcesso + 1000); return 0; }));
            Assert.Equal($"Processo {idProcesso + 1000} não encontrado!", erro.Message);
        }

        [Fact]
        public void DescartesParaBIDasOrdensDoPeriodoComOsDoisDiasIncluidos()
        {
            // Seeds one packing house with a production order on each of two consecutive days, the
            // first launched at 17:30. Each order gets a pre-cleaning discard of 2.5 and a packing
            // discard of 1.
            naUnidade(r =>
            {
                var packing = new PackingHouseEntity { Nome = "PACKING NORTE", Sigla = "PN", IdEmpresa = 1, IdUnidadeDeNegocio = 1, Ativa = true };
                r.Db.GetTable<PackingHouseEntity>().InsertOnSubmit(packing);
                r.SubmitChanges();
                foreach (var data in new[] { new DateTime(2028, 2, 1, 17, 30, 0), new DateTime(2028, 2, 2) })
                {
                    var ordem = new OrdemDeProducaoPackingEntity { IdPackingHouse = packing.Id, IdLocalDeArmazenagemEmbalagens = 1, DataDeLancamento = data };
                    r.Db.GetTable<OrdemDeProducaoPackingEntity>().InsertOnSubmit(ordem);
                    r.SubmitChanges();
                    r.DescarteDeMateriaPrimaPacking.SalvaDescarte(new DescarteDeMateriaPrimaPackingBO { IdOrdemDeProducao = ordem.Id, DescartePreLimpeza = 2.5m, DescarteDeEmbalamento = 1m });
                    r.SubmitChanges();
                }
                return 0;
            });
            // With the same day as start and end, the order launched at 17:30 on that day is still
            // returned, so the end day is taken whole. The next day's order is left out, leaving a
            // single row.
            var descartes = naUnidade(r => new BIDescarteDeMateriaPrimaPackingReader().ListaDescartes(new DateTime(2028, 2, 1), new DateTime(2028, 2, 1)));
            var descarte = Assert.Single(descartes);
            // The total is the sum of the two discards set, 2.5 + 1 = 3.5. The harvest discard,
            // never given, stays null.
            Assert.Equal(("PN", "PACKING NORTE", 3.5m), (descarte.SiglaDaPackingHouse, descarte.NomeDaPackingHouse, descarte.DescarteTotal));
            Assert.Null(descarte.DescarteDeColheita);
        }

        [Fact]
        public void RankingDoDiaPorKgDasCaixasBipadasNaPackingHouse()
        {
            int ana = embaladeira("ANA P", 1), bia = embaladeira("BIA P", 2);
            var ranking = naUnidade(r =>
            {
                var ficha = new FichaTecnicaPackingEntity { Descricao = "UVA 5 KG", IdProduto = 1, PesoLiquido = 5 };
                var fichaMaior = new FichaTecnicaPackingEntity { Descricao = "UVA 9 KG", IdProduto = 1, PesoLiquido = 9 };
                r.Db.GetTable<FichaTecnicaPackingEntity>().InsertAllOnSubmit(new[] { ficha, fichaMaior });
                // The orders belong to packing houses 7 and 8. The ranking asks for house 7, so
                // boxes on house 8's pallet do not count.
                var ordens = new[] { 7, 8 }.Select(idPacking => new OrdemDeProducaoPackingEntity { IdPackingHouse = idPacking, IdLocalDeArmazenagemEmbalagens = 1, DataDeLancamento = new DateTime(2029, 5, 1) }).ToArray();
                r.Db.GetTable<OrdemDeProducaoPackingEntity>().InsertAllOnSubmit(ordens);
                r.SubmitChanges();
                var pallets = new[] { (ordens[0], ficha), (ordens[0], fichaMaior), (ordens[1], ficha) }.Select(p => new PalletDaProducaoPackingEntity { IdOrdemDeProducao = p.Item1.Id, IdFichaTecnica = p.Item2.Id, NumeroDoPallet = 1 }).ToArray();
                r.Db.GetTable<PalletDaProducaoPackingEntity>().InsertAllOnSubmit(pallets);
                r.SubmitChanges();
                var dia = new DateTime(2029, 5, 3, 8, 0, 0);
                // Each tuple gives a pallet index, a packer and a scan time. The first packer has
                // two boxes on the 5 kg pallet, at 8:00 and fifteen hours later, still the same
                // day. The second packer has one box on the 9 kg pallet, one on house 8's pallet,
                // and one the next day.
                foreach (var (pallet, idEmbaladeira, bipagem) in new[] { (0, ana, dia), (0, ana, dia.AddHours(15)), (1, bia, dia), (2, bia, dia), (1, bia, dia.AddDays(1)) })
                    r.Db.GetTable<CaixaPackingEntity>().InsertOnSubmit(new CaixaPackingEntity { Id = r.Db.IdProvider.NextId<CaixaPackingEntity>(), IdPalletDaProducao = pallets[pallet].Id, IdEmbaladeira = idEmbaladeira, DataEHoraDaBipagem = bipagem });
                r.SubmitChanges();
                return new RankingDasEmbaladeirasReader().GeraRanking(dia.Date, 7);
            });
            // For that day and house 7, the first packer counts 2 boxes × 5 kg = 10 kg and the
            // second 1 box × 9 kg = 9 kg, listed highest kg first. House 8's box and the next-day
            // box are left out.
            Assert.Equal(new[] { ("ANA P", 2, 10m), ("BIA P", 1, 9m) }, ranking.Embaladeiras.Select(e => (e.Nome, e.ProducaoCaixas, e.ProducaoKg)));
        }

        [Fact]
        public void CentrosDeCustosDoPoolSemReleituraECentroInexistenteDaPackingHouseRecusado()
        {
            // The cost centre is saved, the pool is built, and then its row is deleted with raw
            // SQL. Lookups made after the deletion still find it, so they are served from the pool
            // without reading the table again.
            var (antes, depois, lista) = naUnidade(r =>
            {
                var centro = new Domain.ContabilidadeGerencial.CentroDeCustoBO { Nome = "PACKING", Ativo = true, IdUnidade = 3, Capacidade = 10 };
                r.CentrosDeCustos.Salva(centro);
                r.SubmitChanges();
                r.CentrosDeCustos.CriaPool();
                r.Db.ExecuteCommand("DELETE FROM [CentroDeCusto] WHERE [Id] = {0}", centro.Id);
                // The list asks for the same id twice plus an id absent from the pool and returns
                // one entry, so repeats collapse and unknown ids are skipped.
                return (r.CentrosDeCustos.Consulta(centro.Id), r.CentrosDeCustos.Consulta(centro.Id + 1), r.CentrosDeCustos.Lista(new[] { centro.Id, centro.Id, centro.Id + 1 }));
            });
            Assert.Equal(("PACKING", 3), (antes.Nome, antes.IdUnidade));
            Assert.Null(depois);
            Assert.Single(lista);

            // Reading CentroDeCustos with an id the repository does not hold throws with that id
            // in the message.
            var erro = Assert.Throws<Exception>(() => naUnidade(r => new PackingHouseBO { Repositorio = r, IdCentroDeCustos = 999 }.CentroDeCustos));
            Assert.Equal("Centro de custos 999 não encontrado!", erro.Message);
        }

        [Fact]
        public void ConfirmacaoDeEntregaMarcaOPalletEPalletInexistenteRecusado()
        {
            // The pallet points at order 900 and lives outside the unit, so the id it gets on
            // saving can be changed at the end.
            var pallet = new PalletDaProducaoPackingBO { IdOrdemDeProducao = 900, NumeroDoPallet = 1, IdFichaTecnica = 1, Caixas = 48, Volume = 240 };
            var confirmacao = naUnidade(r =>
            {
                r.PalletDaProducaoPacking.SalvaPalletDaProducaoCabecalho(pallet);
                r.SubmitChanges();
                var nova = new ConfirmacaoDeEntregaPackingBO();
                nova.Atualiza(new ConfirmacaoDeEntregaPackingDTO { IdOrdemDeProducao = 900, IdPalletDaProducao = pallet.Id, DataEHora = new DateTime(2029, 7, 1, 10, 0, 0), NomeDoRecebedor = "JOSÉ" });
                r.ConfirmacaoDeEntregaPacking.SalvaConfirmacaoDeEntrega(nova);
                r.SubmitChanges();
                // The pallet is read back, given the confirmation's id as its last event along
                // with the confirmation time, and saved again. This is why the order's pallet list
                // shows the confirmation as its last event.
                var lido = r.PalletDaProducaoPacking.ConsultaPalletDaProducao(pallet.Id);
                lido.IdUltimoEvento = nova.Id;
                lido.DataDaConfirmacao = nova.DataEHora;
                r.PalletDaProducaoPacking.SalvaPalletDaProducaoCabecalho(lido);
                r.SubmitChanges();
                return nova;
            });
            Assert.True(confirmacao.Id > 0);
            Assert.Equal(confirmacao.Id, naUnidade(r => r.PalletDaProducaoPacking.ListaPalletsDaOrdem(900)).Single().IdUltimoEvento);
            Assert.Equal("JOSÉ", naUnidade(r => new ConfirmacaoDeEntregaPackingReader().ListaConfirmacoesDeEntrega(900)).Single().NomeDoRecebedor);

            // A pallet whose id is not in the database is refused rather than inserted.
            pallet.Id = 99999;
            Assert.Equal("Pallet da produção não encontrado!", Assert.Throws<Exception>(() => naUnidade(r => { r.PalletDaProducaoPacking.SalvaPalletDaProducaoCabecalho(pallet); return 0; })).Message);
        }

        [Fact]
        public void FichaTecnicaGravadaComItensSubstituidosERecusadaSemPeso()
        {
            var ficha = new FichaTecnicaPackingBO();
            // The description carries surrounding spaces, yet the lookup by the trimmed text finds
            // the sheet.
            var dto = new FichaTecnicaPackingDTO { Descricao = " UVA 4,5 KG ", IdProduto = 1, PesoLiquido = 4.5m, Itens = { new FichaTecnicaPackingDTO.ItemDTO { IdItemDeEstoque = 10, Quantidade = 1 }, new FichaTecnicaPackingDTO.ItemDTO { IdItemDeEstoque = 11, Quantidade = 0.025m } } };
            naUnidade(r => { ficha.Atualiza(dto); r.FichasTecnicasPacking.SalvaFicha(ficha); r.SubmitChanges(); return 0; });
            var lida = naUnidade(r => new FichaTecnicaPackingReader().ConsultaFichaTecnicaPelaDescricao("UVA 4,5 KG"));
            Assert.Equal(new[] { (10, 1m), (11, 0.025m) }, lida.Itens.Select(i => (i.IdItemDeEstoque, i.Quantidade)));

            dto.Id = ficha.Id;
            dto.TimeStamp = lida.TimeStamp;
            // The second save sends only the former second item, by its id, with a new quantity.
            // Afterwards the sheet holds just that item, so items left out of the DTO are removed.
            dto.Itens = new List<FichaTecnicaPackingDTO.ItemDTO> { new FichaTecnicaPackingDTO.ItemDTO { Id = lida.Itens[1].Id, IdItemDeEstoque = 11, Quantidade = 0.03m } };
            naUnidade(r => { var bo = r.FichasTecnicasPacking.ConsultaFicha(ficha.Id); bo.Repositorio = r; bo.Atualiza(dto); r.FichasTecnicasPacking.SalvaFicha(bo); r.SubmitChanges(); return 0; });
            Assert.Equal(new[] { (11, 0.03m) }, naUnidade(r => r.FichasTecnicasPacking.ConsultaFicha(ficha.Id)).Itens.Select(i => (i.IdItemDeEstoque, i.Quantidade)));

            dto.PesoLiquido = 0;
            // A zero net weight is refused by Atualiza on a new sheet, with no repository
            // involved.
            Assert.Equal("O peso líquido da ficha técnica deve ser maior que zero!", Assert.Throws<Exception>(() => new FichaTecnicaPackingBO().Atualiza(dto)).Message);
        }

        [Fact]
        public void OrdemRecusaRetirarFichaComPalletsEValorDoProdutoSoComOsCustosQueOCompoem()
        {
            int idOrdem = naUnidade(r =>
            {
                // The order uses sheet 501 in its first slot, and a pallet is then produced with
                // that sheet.
                var ordem = new OrdemDeProducaoPackingEntity { IdLocalDeArmazenagemEmbalagens = 1, DataDeLancamento = new DateTime(2030, 1, 1), IdFichaTecnica1 = 501 };
                r.Db.GetTable<OrdemDeProducaoPackingEntity>().InsertOnSubmit(ordem);
                r.SubmitChanges();
                r.PalletDaProducaoPacking.SalvaPalletDaProducaoCabecalho(new PalletDaProducaoPackingBO { IdOrdemDeProducao = ordem.Id, IdFichaTecnica = 501, NumeroDoPallet = 1 });
                r.SubmitChanges();
                return ordem.Id;
            });
            var dto = new OrdemDeProducaoPackingDTO { Id = idOrdem, IdFichaTecnica1 = 502, NotasFiscaisDeSaida = { new OrdemDeProducaoPackingDTO.NotaFiscalDeSaidaDTO { IdNotaFiscalDeSaida = 3 } } };
            // Replacing 501 by 502 would drop a sheet that already has pallets, so Atualiza
            // refuses. Once 501 is kept in the second slot, the update goes through and takes the
            // note ids from the DTO.
            var erro = Assert.Throws<Exception>(() => naUnidade(r => { new OrdemDeProducaoPackingBO { Id = idOrdem, Repositorio = r }.Atualiza(dto); return 0; }));
            Assert.Equal("Não é possível remover fichas técnicas que já possuem pallets produzidos na ordem!", erro.Message);
            dto.IdFichaTecnica2 = 501;
            Assert.Equal(new[] { 3 }, naUnidade(r => { var ordem = new OrdemDeProducaoPackingBO { Id = idOrdem, Repositorio = r }; ordem.Atualiza(dto); return ordem.IdsNotasFiscaisDeSaida; }));

            var valor = naUnidade(r =>
            {
                // Three stock items of types 4, 1 and 5. The product movement uses the first, and
                // the two inputs use the others.
                var itens = new[] { 4, 1, 5 }.Select(tipo => new ItemDeEstoqueEntity { Nome = "ITEM " + tipo, Ativo = true, IdTipo = tipo, IdUnidade = 1, IdGrupoDeEstoque = 1 }).ToArray();
                r.Db.GetTable<ItemDeEstoqueEntity>().InsertAllOnSubmit(itens);
                r.SubmitChanges();
                Domain.Estoques.MovimentoDeEstoqueBO baixa(int i, decimal v) => new Domain.Estoques.MovimentoDeEstoqueBO { IdItem = itens[i].Id, Valor = v, Repositorio = r };
                // No client: own packing, so the packaging enters the cost; a packing-house product never does.
                return new OrdemDeProducaoPackingBO { Repositorio = r }.CalculaValorDoProdutoElaborado(baixa(0, 100), new[] { baixa(1, 20), baixa(2, 7) });
            });
            // The value is 100 from the product movement plus 20 from the type 1 input, giving
            // 120. The 7 from the type 5 input is left out.
            Assert.Equal(120m, valor);
        }
    }
}
