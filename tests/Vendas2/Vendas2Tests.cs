/*
 * xUnit tests for the sales side of the data and domain layers, all run against one test database
 * shared by every test in the Vendas2 collection. The fixture deletes that database's files once
 * before the collection starts, and each test then seeds its rows and reads results back through
 * naUnidade. naUnidade wraps every step in its own committed transaction, so a later read sees
 * only what earlier units committed. Rows from all tests build up in the same database, so each
 * test keys its data by its own note numbers, client ids or company ids and asserts only on rows
 * it can tell apart.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Constants.Constants;
using Constants.VO;
using DataAccess.Context;
using DataAccess.Entity;
using Domain.entity;
using Domain.ContabilidadeGerencial;
using Domain.Financeiro;
using Domain.Vendas;
using Xunit;

namespace Tests.Vendas2
{
    /// <summary>
    /// Recreates the database TESTE_VENDAS2 once per run; the collection runs alone.
    /// </summary>
    public class BancoVendas2Fixture
    {
        public BancoVendas2Fixture()
        {
            // Relative paths resolve against the current directory, so pointing it at the test
            // output folder makes such paths land beside the test binaries whatever directory the
            // runner started in.
            Environment.CurrentDirectory = AppDomain.CurrentDomain.BaseDirectory;
            string pasta = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "BancosDeTeste");
            // When the folder does not exist yet, nothing is deleted. The prefix pattern removes
            // every file whose name starts with the database name, not just one file.
            if (Directory.Exists(pasta))
                foreach (string arquivo in Directory.GetFiles(pasta, "TESTE_VENDAS2*"))
                    File.Delete(arquivo);
            // Called only after the old files are gone, so whatever schema work it does starts
            // without data left by an earlier run.
            AppDataContext.CheckSchemas();
        }
    }

    /// <summary>
    /// xUnit builds the fixture once for this collection. With parallelization off, these tests
    /// never run at the same time as other collections, so they cannot interleave on the shared
    /// database.
    /// </summary>
    [CollectionDefinition("Vendas2", DisableParallelization = true)]
    public class Vendas2Collection : ICollectionFixture<BancoVendas2Fixture>
    {
    }

    /// <summary>
    /// What the outgoing notes rest on: the loads of a grain sale contract, the faturas that
    /// bill a note, the receivables (and the receipts that keep them from being deleted) and the
    /// taxes of a company.
    /// </summary>
    [Collection("Vendas2")]
    public class Vendas2Tests
    {
        /// <summary>
        /// The same name is used to open each unit of work and to look up the parameter cache in
        /// parametro. It matches the file prefix the fixture deletes.
        /// </summary>
        private const string Banco = "TESTE_VENDAS2";

        /// <summary>
        /// Runs one unit of work: it opens the test database, starts a transaction, hands a new
        /// repository to the work, commits and returns the work's result. If the work throws, the
        /// commit is skipped and the exception reaches the caller, while FinalizeWork still runs.
        /// The deletion test relies on this: after the refused Exclui, nothing of that unit is
        /// kept.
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
        /// Submits right away so the item's Id is set when it is returned and can be referenced by
        /// the allocation rows built next.
        /// </summary>
        private static int itemDeNota(Repositorio r, int idNota, decimal quantidade)
        {
            var item = new ItemDeNotaFiscalDeSaidaEntity { IdNota = idNota, Quantidade = quantidade };
            r.Db.GetTable<ItemDeNotaFiscalDeSaidaEntity>().InsertOnSubmit(item);
            r.SubmitChanges();
            return item.Id;
        }

        [Fact]
        public void CargasDoContrato_ExpedidasPelasApropriacoesDasNotasEConfirmadasPelasEntregas()
        {
            // Contract CV-1 gets two outgoing-note allocations and one confirmed delivery share.
            // CV-2 gets shares of the same items, and the test expects them to stay out of CV-1's
            // loads.
            int idContrato = naUnidade(r =>
            {
                var contrato = new ContratoDeVendaDeGraosEntity { Numero = "CV-1", Criterio = "ORIGEM", Tipo = TipoDeContratoDeVendaDeGraos.PrecoFixo, PrecoPorKg = 1.25m };
                var outro = new ContratoDeVendaDeGraosEntity { Numero = "CV-2", Criterio = "DESTINO" };
                r.Db.GetTable<ContratoDeVendaDeGraosEntity>().InsertAllOnSubmit(new[] { contrato, outro });
                r.SubmitChanges();

                // Note 501 ships 30000 on CV-1 and 5000 on CV-2; note 502 ships 20000 on CV-1.
                int item1 = itemDeNota(r, 501, 35000m);
                // Note 502's item is never confirmed, so it should appear among shipped loads but
                // not among confirmed ones.
                int item2 = itemDeNota(r, 502, 20000m);
                // These allocations are only queued here. They are written by the SubmitChanges
                // after the confirmation insert, together with it.
                r.Db.GetTable<ApropriacaoDeItemDeNotaFiscalDeSaidaAContratoDeVendaEntity>().InsertAllOnSubmit(new[]
                {
                    new ApropriacaoDeItemDeNotaFiscalDeSaidaAContratoDeVendaEntity { IdItemDeNota = item1, IdContrato = contrato.Id, Quantidade = 30000m },
                    new ApropriacaoDeItemDeNotaFiscalDeSaidaAContratoDeVendaEntity { IdItemDeNota = item1, IdContrato = outro.Id, Quantidade = 5000m },
                    new ApropriacaoDeItemDeNotaFiscalDeSaidaAContratoDeVendaEntity { IdItemDeNota = item2, IdContrato = contrato.Id, Quantidade = 20000m }
                });

                // Only note 501's delivery was confirmed: 29500 on CV-1.
                var confirmacao = new ConfirmacaoDeEntregaEntity { IdNota = 501, DataDaEntrega = new DateTime(2026, 3, 2) };
                r.Db.GetTable<ConfirmacaoDeEntregaEntity>().InsertOnSubmit(confirmacao);
                // Submitted before the confirmation item is built, because that item needs
                // confirmacao.Id.
                r.SubmitChanges();
                var itemConfirmado = new ItemDeConfirmacaoDeEntregaEntity { IdConfirmacao = confirmacao.Id, IdItemDeNota = item1, Quantidade = 34500m };
                r.Db.GetTable<ItemDeConfirmacaoDeEntregaEntity>().InsertOnSubmit(itemConfirmado);
                r.SubmitChanges();
                // The confirmation item of 34500 is split 29500 to CV-1 and 5000 to CV-2. Only the
                // 29500 should count as CV-1's confirmed load.
                r.Db.GetTable<ApropriacaoDeEntregaAContratoDeVendaEntity>().InsertAllOnSubmit(new[]
                {
                    new ApropriacaoDeEntregaAContratoDeVendaEntity { IdItemDeConfirmacaoDeEntrega = itemConfirmado.Id, IdContrato = contrato.Id, Quantidade = 29500m },
                    new ApropriacaoDeEntregaAContratoDeVendaEntity { IdItemDeConfirmacaoDeEntrega = itemConfirmado.Id, IdContrato = outro.Id, Quantidade = 5000m }
                });
                r.SubmitChanges();
                return contrato.Id;
            });

            var lido = naUnidade(r => r.ContratosDeVendaDeGraos.Consulta(idContrato));

            // The contract was saved with Criterio "ORIGEM", and the test expects that to read
            // back as weight and grading at origin, not at destination.
            Assert.True(lido.IsPesoEClassificacaoNaOrigem);
            Assert.False(lido.IsPesoEClassificacaoNoDestino);
            Assert.Equal(TipoDeContratoDeVendaDeGraos.PrecoFixo, lido.Tipo);
            Assert.Equal(1.25m, lido.PrecoPorKg);
            // Each load is expected to carry the note id of its item and only CV-1's share: 30000
            // of note 501's 35000, then 20000 of note 502, in that order.
            Assert.Equal(new[] { (501, 30000m), (502, 20000m) }, lido.CargasExpedidas.Select(c => (c.IdDocumento, c.Quantidade)).ToArray());
            Assert.All(lido.CargasExpedidas, c => Assert.Equal("NF DE SAÍDA", c.TipoDeDocumento));
            // Confirmed loads are expected to be keyed by the confirmation's note, 501, with the
            // CV-1 allocation of 29500, not the 34500 on the confirmation item.
            Assert.Equal(new[] { (501, 29500m) }, lido.CargasConfirmadas.Select(c => (c.IdDocumento, c.Quantidade)).ToArray());
            // An id with no contract must give null rather than throw.
            Assert.Null(naUnidade(r => r.ContratosDeVendaDeGraos.Consulta(idContrato + 1000)));
        }

        [Fact]
        public void FaturasDaNota_CadaFaturaUmaVezComTodosOsSeusItens()
        {
            // f1 bills note 601 through two items and also bills note 602. f2 bills 601 once. f3
            // uses id 601 under a service-note origin.
            var (idFatura1, idFatura2) = naUnidade(r =>
            {
                var f1 = new FaturaEntity { IdEmpresa = 1, IdCliente = 7, IdAnoAgricola = 1, TipoDeFatura = "Vendas", DataDeEmissao = new DateTime(2026, 3, 10), ValorTotalBruto = 1000m, ValorTotalLiquido = 950m, ValorTotalDosDescontos = 50m };
                var f2 = new FaturaEntity { IdEmpresa = 1, IdCliente = 7, IdAnoAgricola = 1, TipoDeFatura = "Vendas", DataDeEmissao = new DateTime(2026, 3, 11), ValorTotalBruto = 400m, ValorTotalLiquido = 400m };
                var f3 = new FaturaEntity { IdEmpresa = 1, IdCliente = 8, IdAnoAgricola = 1, TipoDeFatura = "Servicos", DataDeEmissao = new DateTime(2026, 3, 12) };
                r.Db.GetTable<FaturaEntity>().InsertAllOnSubmit(new[] { f1, f2, f3 });
                r.SubmitChanges();
                r.Db.GetTable<ItemDeFaturaEntity>().InsertAllOnSubmit(new[]
                {
                    // Note 601 is billed twice by f1 (two contracts) and once by f2; f1 also bills note 602.
                    new ItemDeFaturaEntity { IdFatura = f1.Id, TipoDeOrigem = "NF DE SAÍDA", IdOrigem = 601, IdContrato = 11, Quantidade = 600m },
                    new ItemDeFaturaEntity { IdFatura = f1.Id, TipoDeOrigem = "NF DE SAÍDA", IdOrigem = 601, IdContrato = 12, Quantidade = 400m },
                    new ItemDeFaturaEntity { IdFatura = f1.Id, TipoDeOrigem = "NF DE SAÍDA", IdOrigem = 602, Quantidade = 100m },
                    new ItemDeFaturaEntity { IdFatura = f2.Id, TipoDeOrigem = "NF DE SAÍDA", IdOrigem = 601, Quantidade = 50m },
                    // The same id under another origin is another document.
                    new ItemDeFaturaEntity { IdFatura = f3.Id, TipoDeOrigem = "NOTA FISCAL DE SERVIÇOS", IdOrigem = 601, Quantidade = 1m }
                });
                r.SubmitChanges();
                return (f1.Id, f2.Id);
            });

            // Asks for the faturas of outgoing note 601.
            var faturas = naUnidade(r => r.Faturas.ListaFaturasDeNotaFiscalDeSaida(601));

            // f1 must come back once even though two of its items point at note 601, and f3 must
            // be left out because its origin type differs.
            Assert.Equal(new[] { idFatura1, idFatura2 }, faturas.Select(f => f.Id).ToArray());
            // The matching fatura carries all of its items, including the one for note 602 that
            // did not match the query, in the order they were inserted.
            Assert.Equal(new[] { 601, 601, 602 }, faturas[0].Itens.Select(i => i.IdOrigem).ToArray());
            // A contract id is kept per item, and an item saved without one reads back as null.
            Assert.Equal(new int?[] { 11, 12, null }, faturas[0].Itens.Select(i => i.IdContrato).ToArray());
            Assert.Equal(950m, faturas[0].ValorTotalLiquido);
            Assert.Equal(50m, faturas[1].Itens.Single().Quantidade);
            // A note no fatura bills gives an empty list, not null.
            Assert.Empty(naUnidade(r => r.Faturas.ListaFaturasDeNotaFiscalDeSaida(699)));
            // Reading f1 directly is expected to give the same three items as the list query.
            Assert.Equal(3, naUnidade(r => r.Faturas.ConsultaFatura(idFatura1)).Itens.Count);
        }

        /// <summary>
        /// Builds an unsaved receivable for company 1, crop year 1, currency 1 and instalment 1,
        /// with the same due and cash-flow date. By default it is an outgoing-note receivable with
        /// no source id.
        /// </summary>
        private static ContaAReceber conta(int idCliente, string tipo, decimal valor, string origem = "NF Saída", int? idOrigem = null)
        {
            return new ContaAReceber
            {
                IdEmpresa = 1, IdCliente = idCliente, IdAnoAgricola = 1, IdMoeda = 1, Origem = origem, IdOrigem = idOrigem, Tipo = tipo,
                NumeroParcela = 1, DataVencimento = new DateTime(2026, 4, 30), DataFluxoDeCaixa = new DateTime(2026, 4, 30), ValorPrincipal = valor
            };
        }

        [Fact]
        public void ContasAReceber_RecebidoSomaOsRecebimentosEContaRecebidaNaoEExcluida()
        {
            // Two receivables are titles of 1000 and 500, and one is a forecast of 800. Only the
            // 1000 title gets receipts.
            var (idRecebida, idAberta, idPrevisao) = naUnidade(r =>
            {
                var recebida = conta(9, "Titulo", 1000m);
                var aberta = conta(9, "Titulo", 500m);
                var previsao = conta(9, "Previsao", 800m);
                r.Db.GetTable<ContaAReceber>().InsertAllOnSubmit(new[] { recebida, aberta, previsao });
                r.SubmitChanges();
                // Receipts of 300 and of 200 principal plus 5 interest, recorded as 300 and 205
                // received.
                r.Db.GetTable<RecebimentoDeTituloEntity>().InsertAllOnSubmit(new[]
                {
                    new RecebimentoDeTituloEntity { IdContaAReceber = recebida.Id, DataRecebimento = new DateTime(2026, 4, 1), ValorPrincipal = 300m, ValorRecebido = 300m },
                    new RecebimentoDeTituloEntity { IdContaAReceber = recebida.Id, DataRecebimento = new DateTime(2026, 4, 15), ValorPrincipal = 200m, ValorDosJuros = 5m, ValorRecebido = 205m }
                });
                r.SubmitChanges();
                return (recebida.Id, aberta.Id, previsao.Id);
            });

            // The ids are passed out of order and with idRecebida twice. The expected result below
            // has each receivable once, in the order they were inserted.
            var contas = naUnidade(r => r.ContasAReceber.Lista(new[] { idPrevisao, idRecebida, idAberta, idRecebida }));
            Assert.Equal(new[] { idRecebida, idAberta, idPrevisao }, contas.Select(c => c.Id).ToArray());
            // ValorRecebido is expected to add up the amounts received, 300 + 205 = 505, and so
            // includes the 5 of interest rather than only the 500 of principal. Receivables
            // without receipts give 0, not null.
            Assert.Equal(new[] { 505m, 0m, 0m }, contas.Select(c => c.ValorRecebido).ToArray());

            // A receivable with receipts stops the whole deletion; nothing is deleted.
            var erro = Assert.Throws<Exception>(() => naUnidade(r => { r.ContasAReceber.Exclui(new[] { idAberta, idRecebida }); r.SubmitChanges(); return 0; }));
            // The message must name the receivable that blocked the deletion.
            Assert.Contains(idRecebida.ToString(), erro.Message);
            Assert.NotNull(naUnidade(r => r.ContasAReceber.Consulta(idAberta)));

            // A forecast partly settled by a note keeps the rest; the open title goes.
            naUnidade(r =>
            {
                // Within one unit, the forecast drops from 800 to 500 and is saved, and the open
                // title is deleted through the entity overload of Exclui. Both changes are written
                // by the single SubmitChanges.
                var previsao = r.ContasAReceber.Consulta(idPrevisao);
                previsao.ValorPrincipal -= 300m;
                r.ContasAReceber.Salva(new[] { previsao });
                r.ContasAReceber.Exclui(new[] { r.ContasAReceber.Consulta(idAberta) });
                r.SubmitChanges();
                return 0;
            });
            Assert.Equal(500m, naUnidade(r => r.ContasAReceber.Consulta(idPrevisao)).ValorPrincipal);
            Assert.Null(naUnidade(r => r.ContasAReceber.Consulta(idAberta)));
        }

        [Fact]
        public void ContaAReceberDeFatura_LeAFaturaDeOrigem()
        {
            // Both receivables point at the same fatura id, so only their Origem tells them apart.
            var (idConta, idNota) = naUnidade(r =>
            {
                var fatura = new FaturaEntity { IdEmpresa = 1, IdCliente = 3, IdAnoAgricola = 1, TipoDeFatura = "Vendas", DataDeEmissao = new DateTime(2026, 5, 2), ValorTotalBruto = 2000m, ValorTotalLiquido = 1900m, ValorTotalDosDescontos = 100m };
                r.Db.GetTable<FaturaEntity>().InsertOnSubmit(fatura);
                r.SubmitChanges();
                var daFatura = conta(3, "Titulo", 1900m, ContaAReceberBO.OrigemFatura, fatura.Id);
                var daNota = conta(3, "Titulo", 700m, "NF Saída", fatura.Id);
                r.Db.GetTable<ContaAReceber>().InsertAllOnSubmit(new[] { daFatura, daNota });
                r.SubmitChanges();
                return (daFatura.Id, daNota.Id);
            });

            // The loaded receivable is given this unit's repository before its Fatura is read. The
            // fatura-origin receivable is expected to reach the fatura's net value of 1900.
            Assert.Equal(1900m, naUnidade(r => { var c = r.ContasAReceber.Consulta(idConta); c.Repositorio = r; return c.Fatura.ValorTotalLiquido; }));
            // Same IdOrigem but an outgoing-note origin, so no fatura is expected.
            Assert.Null(naUnidade(r => { var c = r.ContasAReceber.Consulta(idNota); c.Repositorio = r; return c.Fatura; }));
        }

        [Fact]
        public void BaixaDeContaAReceber_NoIRPFORecebidoSeDivideEntreOsCreditosDaVendaEOsJurosEntramAParte()
        {
            // Two chart-of-accounts links are set up: accounting accounts point to IRPF accounts
            // through IdContaIRPF. CLIENTES has none, so it can only be traced through the sale
            // entry it balances.
            var ids = naUnidade(r =>
            {
                var caixa = new ContaIRPFEntity { Nome = "Caixa" };
                var soja = new ContaIRPFEntity { Nome = "Receita soja" };
                var milho = new ContaIRPFEntity { Nome = "Receita milho" };
                var juros = new ContaIRPFEntity { Nome = "Receitas financeiras" };
                r.Db.GetTable<ContaIRPFEntity>().InsertAllOnSubmit(new[] { caixa, soja, milho, juros });
                r.SubmitChanges();
                var banco = new ContaContabilEntity { Nome = "BANCO", CodigoReduzido = 11, Grau = 5, IdContaIRPF = caixa.Id };
                var clientes = new ContaContabilEntity { Nome = "CLIENTES", CodigoReduzido = 12, Grau = 5 };
                var vendaSoja = new ContaContabilEntity { Nome = "VENDA SOJA", CodigoReduzido = 31, Grau = 5, IdContaIRPF = soja.Id };
                var vendaMilho = new ContaContabilEntity { Nome = "VENDA MILHO", CodigoReduzido = 32, Grau = 5, IdContaIRPF = milho.Id };
                var receitaDeJuros = new ContaContabilEntity { Nome = "JUROS RECEBIDOS", CodigoReduzido = 35, Grau = 5, IdContaIRPF = juros.Id };
                // The accounts are queued here and written by the SubmitChanges below, which also
                // writes the sale entry and the title.
                r.Db.GetTable<ContaContabilEntity>().InsertAllOnSubmit(new[] { banco, clientes, vendaSoja, vendaMilho, receitaDeJuros });

                // The sale of note 900: clients 1000 against soybean 300 and corn 700.
                var venda = new LancamentoContabilEntity { IdEmpresa = 1, IdAnoAgricola = 1, DataReferencia = new DateTime(2026, 6, 1), Origem = "Nota Fiscal de Saída", IdOrigem = 900, Valor = 1000m, Historico = "NF 900" };
                r.Db.GetTable<LancamentoContabilEntity>().InsertOnSubmit(venda);
                // The title's source, NF Saída 900, is the same note as the sale entry's IdOrigem.
                // That is the link the settlement is expected to follow to find the revenue split.
                var titulo = conta(9, "Titulo", 1000m, "NF Saída", 900);
                r.Db.GetTable<ContaAReceber>().InsertOnSubmit(titulo);
                r.SubmitChanges();
                r.Db.GetTable<PartidaContabil>().InsertAllOnSubmit(new[]
                {
                    new PartidaContabil { IdLancamento = venda.Id, IdContaContabil = clientes.Id, IdClienteFornecedor = 9, ValorDebito = 1000m },
                    new PartidaContabil { IdLancamento = venda.Id, IdContaContabil = vendaSoja.Id, IdImovelRural = 3, ValorCredito = 300m, Historico = "SOJA" },
                    new PartidaContabil { IdLancamento = venda.Id, IdContaContabil = vendaMilho.Id, IdImovelRural = 3, ValorCredito = 700m, Historico = "MILHO" }
                });
                r.SubmitChanges();
                // An anonymous object carries the generated ids out of the unit for the second
                // unit and for the asserts.
                return new { IdTitulo = titulo.Id, Banco = banco.Id, Clientes = clientes.Id, Juros = receitaDeJuros.Id, Caixa = caixa.Id, Soja = soja.Id, Milho = milho.Id, IrpfJuros = juros.Id };
            });

            var irpf = naUnidade(r =>
            {
                // Half of the title received with 10 of interest: bank 510 against clients 500 and interest 10.
                var baixa = new LancamentoContabilBO { Id = 77, IdEmpresa = 1, DataReferencia = new DateTime(2026, 7, 1), Historico = "RECEBIMENTO NF 900", Valor = 510m, Repositorio = r };
                baixa.AdicionaPartida(new LancamentoContabilBO.Partida { Id = 1, IdContaContabil = ids.Banco, ValorDebito = 510m });
                baixa.AdicionaPartida(new LancamentoContabilBO.Partida { Id = 2, IdContaContabil = ids.Clientes, IdClienteFornecedor = 9, ValorCredito = 500m });
                baixa.AdicionaPartida(new LancamentoContabilBO.Partida { Id = 3, IdContaContabil = ids.Juros, ValorCredito = 10m });
                // Principal 500 plus interest 10 matches the 510 debit. The principal is what
                // should be spread over the sale's revenues.
                var recebimento = new RecebimentoDeTituloBO { IdContaAReceber = ids.IdTitulo, ValorPrincipal = 500m, ValorDosJuros = 10m, ValorRecebido = 510m, Repositorio = r };
                return recebimento.ContabilizaBaixaDeContaAReceberPorAdiantamento(baixa);
            });

            // The IRPF entry should take the settlement's value and point back to its Id, 77, as
            // origin.
            Assert.Equal(510m, irpf.Valor);
            Assert.Equal(77, irpf.IdOrigem);
            // The bank debit is expected to move to its IRPF account, cash, for the full 510.
            Assert.Equal(new[] { (ids.Caixa, 510m) }, irpf.Debitos.Select(p => (p.IdContaIRPF, p.ValorDebito.Value)).ToArray());
            // The 500 of principal should follow the sale's 300/700 split of 1000, so 500 × 0.3 =
            // 150 to soy and 500 × 0.7 = 350 to corn. The 10 of interest goes last, to the IRPF
            // account of JUROS RECEBIDOS.
            Assert.Equal(new[] { (ids.Soja, 150m), (ids.Milho, 350m), (ids.IrpfJuros, 10m) }, irpf.Creditos.Select(p => (p.IdContaIRPF, p.ValorCredito.Value)).ToArray());
            // Every credit should carry client 9, including the interest line, whose settlement
            // partida had no client.
            Assert.All(irpf.Creditos, p => Assert.Equal(9, p.IdClienteFornecedor));
            // The interest line's complementary history is the interest IRPF account's name in
            // upper case.
            Assert.Equal("RECEITAS FINANCEIRAS", irpf.Creditos.Last().HistoricoComplementar);
            // 510 on each side: 150 + 350 + 10.
            Assert.Equal(irpf.Debitos.Sum(p => p.ValorDebito), irpf.Creditos.Sum(p => p.ValorCredito));
        }

        [Fact]
        public void BaixaDeContaAReceber_SemContaIRPFNoCreditoNaoGeraLancamento()
        {
            var idTitulo = naUnidade(r =>
            {
                // The only account in this entry has no IRPF link, and note 901 has no sale entry
                // to trace.
                var semIrpf = new ContaContabilEntity { Nome = "BANCO SEM IRPF", CodigoReduzido = 19, Grau = 5 };
                r.Db.GetTable<ContaContabilEntity>().InsertOnSubmit(semIrpf);
                var titulo = conta(9, "Titulo", 200m, "NF Saída", 901);
                r.Db.GetTable<ContaAReceber>().InsertOnSubmit(titulo);
                r.SubmitChanges();
                // Item1 is the title id and Item2 the account id, read that way in the next unit.
                return (titulo.Id, semIrpf.Id);
            });

            var irpf = naUnidade(r =>
            {
                // The settlement has a single debit of 200 and no credit at all.
                var baixa = new LancamentoContabilBO { IdEmpresa = 1, DataReferencia = new DateTime(2026, 7, 2), Historico = "RECEBIMENTO", Valor = 200m, Repositorio = r };
                baixa.AdicionaPartida(new LancamentoContabilBO.Partida { IdContaContabil = idTitulo.Item2, ValorDebito = 200m });
                return new RecebimentoDeTituloBO { IdContaAReceber = idTitulo.Item1, ValorPrincipal = 200m, ValorRecebido = 200m, Repositorio = r }.ContabilizaBaixaDeContaAReceberPorAdiantamento(baixa);
            });

            // The test expects no IRPF entry at all, rather than an empty one.
            Assert.Null(irpf);
        }

        /// <summary>
        /// Adds a system parameter and submits at once.
        /// </summary>
        private static void parametro(Repositorio r, string nome, string valor)
        {
            r.Db.GetTable<ParametroDeSistemaEntity>().InsertOnSubmit(new ParametroDeSistemaEntity { Nome = nome, Valor = valor });
            r.SubmitChanges();
            // Parameters are read through the database's cache, built on first use.
            DataAccess.Cache.CacheProvider.RecuperaCache(Banco).ParametrosDeSistema = null;
        }

        [Fact]
        public void ValidaNota_ParcelasIguaisAoLiquidoMenosRetencoesEDadosObrigatorios()
        {
            // Each call builds a fresh note of net 1000 with retentions 50, adds one instalment
            // per value, and returns "" when Valida passes or the exception's message when it
            // fails. The catch means naUnidade still commits.
            Func<decimal[], string> erros = valores => naUnidade(r =>
            {
                var nota = new NotaFiscalDeSaidaBO { Repositorio = r, IdTipo = TipoDeNotaFiscalDeSaidaVO.NotaFiscalFatura.Id, NumeroNotaFiscal = "15", SerieNotaFiscal = "1", IdNaturezaDeOperacao = 1, IdEmpresa = 1, IdCliente = 2, DataDeEmissao = DateTime.Today, ValorLiquido = 1000m, ValorTotalDasRetencoes = 50m };
                foreach (var valor in valores)
                    nota.AdicionaDuplicata(new NotaFiscalDeSaidaBO.Duplicata { DataVencimento = DateTime.Today.AddDays(30), ValorPrincipal = valor });
                try { nota.Valida(); return ""; }
                catch (Exception e) { return e.Message; }
            });

            // Net 1000 less retentions 50: the instalments must add up to 950.
            Assert.Equal("", erros(new[] { 500m, 450m }));
            // 500 + 500 = 1000 equals the net value but not net less retentions, 950, so it is
            // refused.
            Assert.Contains("Valor das parcelas difere do valor líquido da nota!", erros(new[] { 500m, 500m }));
            // A note without instalments passes; a zero instalment is refused by itself.
            Assert.Equal("", erros(new decimal[0]));
            // 950 + 0 sums correctly, yet the zero instalment is refused on its own and named by
            // its 1-based position.
            Assert.Contains("Parcela 2 inválida", erros(new[] { 950m, 0m }));

            // A note missing its issuer, recipient and nature of operation, with number "0", a
            // blank series and an issue date of tomorrow.
            var mensagem = naUnidade(r =>
            {
                var nota = new NotaFiscalDeSaidaBO { Repositorio = r, NumeroNotaFiscal = "0", SerieNotaFiscal = " ", DataDeEmissao = DateTime.Today.AddDays(1) };
                return Assert.Throws<Exception>(() => nota.Valida()).Message;
            });
            // All six messages must appear in the one exception, so Valida is expected to gather
            // every problem before throwing, not stop at the first.
            foreach (var esperado in new[] { "Número de nota inválido!", "Série inválida!", "Natureza da operação não informada", "Data de emissão está no futuro!", "Emitente não informado!", "Destinatário não informado!" })
                Assert.Contains(esperado, mensagem);
        }

        [Fact]
        public void ContabilizaVenda_ClienteContraReceitasComRetencaoEImpostosProvisionadosFecha()
        {
            var lancamento = naUnidade(r =>
            {
                // Accounts, tax and parameters are set up for company 6, the note's company. The
                // ICMS row for company 6 gives debit account 501 and provision account 502.
                var ano = new AnoAgricolaEntity { AnoFormatado = "2025/2026", DataInicial = new DateTime(2025, 7, 1), DataFinal = new DateTime(2026, 6, 30) };
                r.Db.GetTable<AnoAgricolaEntity>().InsertOnSubmit(ano);
                var natureza = new NaturezaDeOperacaoEntity { Descricao = "VENDA DE PRODUÇÃO", IsAtiva = true, IsContabilizavel = true };
                r.Db.GetTable<NaturezaDeOperacaoEntity>().InsertOnSubmit(natureza);
                var cliente = new ClienteFornecedorEntity { Nome = "CEREALISTA", Cnpj = "11222333000181", Ativo = true };
                r.Db.GetTable<ClienteFornecedorEntity>().InsertOnSubmit(cliente);
                var clientes = new ContaContabilEntity { Nome = "CLIENTES NF", CodigoReduzido = 1201, Grau = 5 };
                r.Db.GetTable<ContaContabilEntity>().InsertOnSubmit(clientes);
                r.Db.GetTable<ImpostoEntity>().InsertOnSubmit(new ImpostoEntity { IdEmpresa = 6, Nome = "ICMS", IdContaDebito = 501, IdContaProvisao = 502 });
                // The clients account is given by its reduced code, 1201, and the test expects the
                // debit on that account's Id.
                parametro(r, "CONTA_CONTABIL_CLIENTES", "1201");
                parametro(r, "CONTABILIZAR_IMPOSTOS_NF_SAIDA", "S");
                // Submits any rows still pending. Each parametro call has already submitted the
                // rows queued before it, so the ids used below are set.
                r.SubmitChanges();

                // Net 1000 with 15 of retentions. Only the soy item has ICMS, 72.
                var nota = new NotaFiscalDeSaidaBO { Repositorio = r, Id = 950, IdEmpresa = 6, IdCliente = cliente.Id, IdAnoAgricola = ano.Id, IdNaturezaDeOperacao = natureza.Id, NumeroNotaFiscal = "950", SerieNotaFiscal = "1", DataDeSaida = new DateTime(2026, 3, 5), ValorLiquido = 1000m, ValorTotalDasRetencoes = 15m };
                nota.AdicionaItem(new NotaFiscalDeSaidaBO.Item { Especificacoes = "SOJA", Quantidade = 10m, ValorLiquido = 600m, ValorIcms = 72m, CodificacaoDoCredito = new CodificacaoContabilBO { IdContaContabil = 301, IdUnidadeDeNegocio = 7 } });
                nota.AdicionaItem(new NotaFiscalDeSaidaBO.Item { Especificacoes = "MILHO", Quantidade = 10m, ValorLiquido = 400m, CodificacaoDoCredito = new CodificacaoContabilBO { IdContaContabil = 302, IdUnidadeDeNegocio = 7 } });
                // The retention's debit account, 401, should receive its 15 in the sale entry.
                nota.AdicionaRetencao(new NotaFiscalDeSaidaBO.RetencaoBO { NomeDaRetencao = "Funrural", IdContaDebito = 401, Valor = 15m });
                var resultado = nota.ContabilizaVenda();
                return new { resultado, IdClientes = clientes.Id };
            });

            var entrada = lancamento.resultado;
            Assert.Equal("Nota Fiscal de Saída", entrada.Origem);
            Assert.Equal(950, entrada.IdOrigem);
            // Clients 1000 - 15, the retention 15 and the ICMS expense 72 (in the item's unit)...
            Assert.Equal(new[] { (lancamento.IdClientes, 985m), (401, 15m), (501, 72m) }.OrderBy(d => d.Item1), entrada.Debitos.Select(d => (d.IdContaContabil, d.ValorDebito.Value)).OrderBy(d => d.Item1));
            // The ICMS expense takes the business unit of the item that carries the tax, 7.
            Assert.Equal(7, entrada.Debitos.Single(d => d.IdContaContabil == 501).IdUnidadeDeNegocios);
            // ...against the revenues of the items and the ICMS provision.
            Assert.Equal(new[] { (301, 600m), (302, 400m), (502, 72m) }, entrada.Creditos.Select(c => (c.IdContaContabil, c.ValorCredito.Value)).OrderBy(c => c.Item1));
            // 985 + 15 + 72 = 1072 = 600 + 400 + 72, so the entry balances at 1072.
            Assert.Equal(1072m, entrada.Valor);
            Assert.Equal(entrada.TotalDebitos, entrada.TotalCreditos);
        }

        [Fact]
        public void FaturaDeNotasDeDebito_UmItemPorNotaParcelaUnicaNoTotalENotaDesconhecidaRecusada()
        {
            // Two debit notes from one company to one client, of 120.50 and 79.50.
            var ids = naUnidade(r =>
            {
                var empresa = new EmpresaEntity { Nome = "FAZENDA D", RazaoSocial = "FAZENDA D LTDA", Ativa = true };
                r.Db.GetTable<EmpresaEntity>().InsertOnSubmit(empresa);
                var cliente = new ClienteFornecedorEntity { Nome = "ARMAZEM", Cnpj = "11222333000181", Ativo = true };
                r.Db.GetTable<ClienteFornecedorEntity>().InsertOnSubmit(cliente);
                r.SubmitChanges();
                var n1 = new NotaDeDebitoEntity { IdEmpresa = empresa.Id, IdCliente = cliente.Id, DataDeEmissao = new DateTime(2026, 5, 1), ValorTotal = 120.50m };
                var n2 = new NotaDeDebitoEntity { IdEmpresa = empresa.Id, IdCliente = cliente.Id, DataDeEmissao = new DateTime(2026, 5, 2), ValorTotal = 79.50m };
                r.Db.GetTable<NotaDeDebitoEntity>().InsertAllOnSubmit(new[] { n1, n2 });
                r.SubmitChanges();
                return new[] { n1.Id, n2.Id };
            });

            // The fatura is built but never saved, so the factory's result is read directly.
            var fatura = naUnidade(r => new FaturaFactory(r).CriaFaturaDeNotasDeDebito(ids));

            Assert.Equal("Servicos", fatura.TipoDeFatura);
            // The fatura is expected to show the company's RazaoSocial, not its Nome.
            Assert.Equal("FAZENDA D LTDA", fatura.NomeDaEmpresa);
            // One item per debit note, in the order of the ids passed, each item's net value being
            // the note's ValorTotal.
            Assert.Equal(new[] { (ids[0], 120.50m), (ids[1], 79.50m) }, fatura.Itens.Select(i => (i.IdOrigem, i.ValorLiquido)).ToArray());
            Assert.All(fatura.Itens, i => Assert.Equal("NOTA DE DÉBITO", i.TipoDeOrigem));
            Assert.Equal(200m, fatura.ValorTotalLiquido);
            // A single instalment "1/1" for the whole 120.50 + 79.50 = 200.
            Assert.Equal(new[] { ("1/1", 200m) }, fatura.Duplicatas.Select(d => (d.NumeroParcela, d.Valor)).ToArray());

            // One known and one unknown id: the whole request is refused with the exact message,
            // not a fatura of the note that was found.
            var erro = Assert.Throws<Exception>(() => naUnidade(r => new FaturaFactory(r).CriaFaturaDeNotasDeDebito(new[] { ids[0], ids[1] + 1000 })));
            Assert.Equal("Uma ou mais notas de débito não foram encontradas!", erro.Message);
        }

        [Fact]
        public void Impostos_SoOsDaEmpresa()
        {
            // Company 4 gets PIS and ICMS. Company 5's ICMS must stay out, as must the company 6
            // ICMS left by the sale-accounting test.
            naUnidade(r =>
            {
                r.Db.GetTable<ImpostoEntity>().InsertAllOnSubmit(new[]
                {
                    new ImpostoEntity { IdEmpresa = 4, Nome = "PIS", IdContaDebito = 41, IdContaProvisao = 42 },
                    new ImpostoEntity { IdEmpresa = 4, Nome = "ICMS", IdContaDebito = 43, IdContaProvisao = 44 },
                    new ImpostoEntity { IdEmpresa = 5, Nome = "ICMS", IdContaDebito = 53, IdContaProvisao = 54 }
                });
                r.SubmitChanges();
                return 0;
            });

            var impostos = naUnidade(r => r.Impostos.ListaImpostos(4));

            // ICMS comes before PIS although PIS was inserted first, so the list is expected to be
            // ordered by name.
            Assert.Equal(new[] { ("ICMS", 43, 44), ("PIS", 41, 42) }, impostos.Select(i => (i.Nome, i.IdContaDebito, i.IdContaProvisao)).ToArray());
        }
    }
}
