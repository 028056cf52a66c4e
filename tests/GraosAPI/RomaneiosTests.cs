/*
 * Tests the repository, validator, readers and IRPF service directly, each inside a transaction
 * that NumaTransacao always rolls back, so no written row outlasts its test. Rows are written
 * through the grava callback, which commits within the open transaction so that generated ids can
 * be used at once. The assertions rely on the repository and readers, created inside the same
 * unit, seeing those rows. Results are compared as projected tuples, which checks their order as
 * well as their values. The IRPF test also clears cached system parameters, before and after,
 * because it writes parameters the cache would otherwise keep.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DataAccess.Context;
using DataAccess.Entity;
using DataAccess.Reader;
using DataTransfer.DTO;
using Domain.entity;
using Domain.Graos;
using Infra.Type;
using Xunit;

namespace Tests.GraosAPI
{
    /// <summary>
    /// Delivery slips written in a transaction that is rolled back, read by the pieces
    /// GraosAPIService's jobs read through (freight, duplicates and delete, loads per
    /// field, moisture per slip).
    /// </summary>
    public class RomaneiosTests : IClassFixture<BancoDeGraosFixture>
    {
        private readonly BancoDeGraosFixture banco;

        public RomaneiosTests(BancoDeGraosFixture banco)
        {
            this.banco = banco;
        }

        /// <summary>
        /// Builds a VERÃO soy slip from a producer, with a fixed registration; only date,
        /// destination, moisture and weight vary. Identificador is built from month and day, so two
        /// slips on the same day share it.
        /// </summary>
        private RomaneioEntity Romaneio(DateTime data, int? idLocal, decimal umidade, int peso)
        {
            return new RomaneioEntity
            {
                Identificador = "R-" + data.ToString("MMdd"), Data = data, IdAnoAgricola = banco.Ano, Safra = "VERÃO",
                IdItemDeEstoque = banco.Soja, TipoDeOrigem = "PRODUTOR", InscricaoEstadual = "123456",
                IdLocalDestino = idLocal, PesoLiquidoDestino = peso, PercentagemDeUmidade = umidade
            };
        }

        /// <summary>
        /// Binds the unit to the fixture session and opens a transaction, then hands the test a new
        /// Repositorio and a grava action. grava queues each entity on the table of its runtime
        /// type and calls SubmitChanges, which fills the ids within the transaction.
        /// </summary>
        private void NumaTransacao(Action<Repositorio, Action<BasicEntity[]>> teste)
        {
            try
            {
                WorkingUnit.Init(banco.Sessao);
                WorkingUnit.StartTransaction();
                var db = WorkingUnit.GetDb();
                teste(new Repositorio(), linhas =>
                {
                    foreach (var linha in linhas)
                        db.GetTable(linha.GetType()).InsertOnSubmit(linha);
                    db.SubmitChanges();
                });
            }
            finally
            {
                // Runs even when an assertion fails. The rollback comes before FinalizeWork
                // because the transaction belongs to the unit being finalized.
                WorkingUnit.RollbackTransaction();
                WorkingUnit.FinalizeWork();
            }
        }

        [Fact]
        public void documentos_ja_lancados_sao_recusados_juntos_e_os_livres_passam()
        {
            NumaTransacao((repositorio, grava) =>
            {
                var r = Romaneio(new DateTime(2025, 3, 10), banco.Silo, 14m, 30000);
                // r carries all three documents: origin slip 501, invoice 9001 and destination
                // slip 77 at the silo.
                r.NumeroRomaneioOrigem = 501; r.NumeroNotaFiscalOrigem = "9001"; r.NumeroRomaneioDestino = 77;
                var outro = Romaneio(new DateTime(2025, 3, 11), banco.Armazem, 13m, 20000);
                // The other slip differs in registration, origin number and location, so none of
                // its documents match the query below.
                outro.InscricaoEstadual = "999999"; outro.NumeroRomaneioOrigem = 502;
                grava(new[] { r, outro });

                var documentos = new DocumentosDeRomaneioDTO
                {
                    IdAnoAgricola = banco.Ano, InscricaoEstadual = "123456", NumeroRomaneioOrigem = 501,
                    NumeroNotaFiscalOrigem = "9001", IdLocalDestino = banco.Silo, NumeroRomaneioDestino = 77
                };
                var romaneios = repositorio.Romaneios.ListaRomaneiosCoincidentes(documentos);
                // Only r matches the registration, numbers and location in the query.
                Assert.Equal(new[] { r.Id }, romaneios.Select(c => c.Id).ToArray());
                repositorio.Associa(romaneios);
                // The validator throws a single Exception whose message has one line per clash:
                // the origin slip with its year, safra and item, then the invoice, then the
                // destination slip.
                var erro = Assert.Throws<Exception>(() => new RomaneioValidator().VerificaDuplicidades(documentos, romaneios));
                Assert.Equal(new[] { "Romaneio 501 já lançado em 2024/2025 - VERÃO - SOJA EM GRÃOS!", "Nota Fiscal 9001 já lançada!", "Romaneio 77 já lançado!" },
                             erro.Message.Split(new[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries));

                // The same numbers under another registration and location, or zero numbers, clash with nothing.
                var livres = new DocumentosDeRomaneioDTO { InscricaoEstadual = "555", NumeroRomaneioOrigem = 501, IdLocalDestino = banco.Armazem, NumeroRomaneioDestino = 77 };
                // The same origin and destination numbers under another registration and location
                // match nothing, so matches are scoped by registration and by location.
                Assert.Empty(repositorio.Romaneios.ListaRomaneiosCoincidentes(livres));
                // A zero origin number, with no invoice or destination given, matches nothing, so
                // zero is not treated as a document number.
                Assert.Empty(repositorio.Romaneios.ListaRomaneiosCoincidentes(new DocumentosDeRomaneioDTO { InscricaoEstadual = "123456", NumeroRomaneioOrigem = 0 }));
            });
        }

        [Fact]
        public void exclui_o_romaneio_e_recusa_um_desconhecido()
        {
            NumaTransacao((repositorio, grava) =>
            {
                var r = Romaneio(new DateTime(2025, 3, 10), banco.Silo, 14m, 30000);
                grava(new[] { r });
                // The delete is queued on the repository and takes effect only at SubmitChanges.
                repositorio.Romaneios.ExcluiRomaneio(r.Id);
                repositorio.SubmitChanges();
                Assert.Empty(WorkingUnit.GetDb().GetTable<RomaneioEntity>().Cast<RomaneioEntity>().Where(e => e.Id == r.Id).ToList());
                // Deleting the same id again throws, and the message names the missing id.
                var erro = Assert.Throws<Exception>(() => repositorio.Romaneios.ExcluiRomaneio(r.Id));
                Assert.Equal(string.Format("Romaneio {0} não encontrado!", r.Id), erro.Message);
            });
        }

        [Fact]
        public void umidades_dos_romaneios_do_item_nos_locais_e_datas_por_quinzena()
        {
            NumaTransacao((repositorio, grava) =>
            {
                // The mid-month slip at 17:00 falls in the first half; the one on the 31st at
                // 08:00 falls in the second half.
                var primeira = Romaneio(new DateTime(2025, 3, 15, 17, 0, 0), banco.Silo, 14.5m, 30000);
                var segunda = Romaneio(new DateTime(2025, 3, 31, 8, 0, 0), banco.Silo, 18m, 25000);
                var foraDoPeriodo = Romaneio(new DateTime(2025, 4, 1), banco.Silo, 20m, 1000);
                var outroLocal = Romaneio(new DateTime(2025, 3, 20), banco.Armazem, 20m, 1000);
                var semLocal = Romaneio(new DateTime(2025, 3, 20), null, 20m, 1000);
                // Written out of date order; the result still lists primeira first.
                grava(new[] { segunda, primeira, foraDoPeriodo, outroLocal, semLocal });

                // The end bound is the 31st with no time, yet the 08:00 slip that day is returned,
                // so the whole last day is included, while the slip on the 1st of the next month
                // is not.
                var umidades = new UmidadePorRomaneioReader().ListaUmidadesPorRomaneio(new List<int> { banco.Silo }, banco.Soja,
                                                                                         new DateTime(2025, 3, 1), new DateTime(2025, 3, 31));
                Assert.Equal(new[] { (primeira.Id, 2025, 3, 1, 14.5m, 30000), (segunda.Id, 2025, 3, 2, 18m, 25000) },
                             umidades.Select(u => (u.IdRomaneio, u.Ano, u.Mes, u.Quinzena, u.PercentagemObservada, u.PesoLiquidoDestino)).ToArray());
                // The slip at another location and the one with no destination are both left out;
                // only the silo's rows remain.
                Assert.All(umidades, u => Assert.Equal((banco.Silo, banco.Soja), (u.IdLocalDestino, u.IdItemDeEstoque)));
                // Item id plus one has no slips here, so the filter by item yields nothing.
                Assert.Empty(new UmidadePorRomaneioReader().ListaUmidadesPorRomaneio(new List<int> { banco.Silo }, banco.Soja + 1,
                                                                                       new DateTime(2025, 3, 1), new DateTime(2025, 3, 31)));
            });
        }

        [Fact]
        public void fretes_do_ano_e_safra_ou_dos_romaneios_com_transportador_e_autorizacao()
        {
            NumaTransacao((repositorio, grava) =>
            {
                var transportador = new ClienteFornecedorEntity { Nome = "TRANSPORTES RÁPIDO", Cnpj = "33444555000166", Ativo = true };
                grava(new BasicEntity[] { transportador });
                var autorizado = Romaneio(new DateTime(2025, 3, 12), banco.Silo, 14m, 30000);
                // Has a carrier and a payment authorization, so it should list the carrier's name
                // and PagamentoAutorizado true.
                autorizado.IdTransportador = transportador.Id; autorizado.ValorLiquidoFrete = 1500m; autorizado.IdAutorizacaoDePagamentoDoFrete = 7;
                var aPagar = Romaneio(new DateTime(2025, 3, 10), banco.Silo, 14m, 20000);
                aPagar.ValorLiquidoFrete = 800.50m;
                var semFrete = Romaneio(new DateTime(2025, 3, 11), banco.Silo, 14m, 10000);
                // Carries freight, but under another safra, so it is absent from the VERÃO listing
                // yet returned when asked for by id.
                var inverno = Romaneio(new DateTime(2025, 7, 1), banco.Silo, 14m, 10000);
                inverno.Safra = "INVERNO"; inverno.ValorLiquidoFrete = 300m;
                grava(new[] { autorizado, aPagar, semFrete, inverno });

                var fretes = new FretesDeGraosReader().ListaFretes(banco.Ano, "VERÃO");
                // Only VERÃO slips with freight are listed, earlier date first: aPagar (day 10)
                // before autorizado (day 12), while semFrete is dropped.
                Assert.Equal(new[] { aPagar.Id, autorizado.Id }, fretes.Fretes.Select(f => f.IdRomaneio).ToArray());
                // 1500 + 800.50 = 2300.50, the sum of the two listed freights.
                Assert.Equal(2300.50m, fretes.ValorTotal);
                // With no carrier the name is null, and with no authorization id
                // PagamentoAutorizado is false.
                Assert.Equal((null, false, "SOJA EM GRÃOS"), (fretes.Fretes[0].NomeDoTransportador, fretes.Fretes[0].PagamentoAutorizado, fretes.Fretes[0].NomeDoItemDeEstoque));
                Assert.Equal(("TRANSPORTES RÁPIDO", true), (fretes.Fretes[1].NomeDoTransportador, fretes.Fretes[1].PagamentoAutorizado));

                var identificados = new FretesDeGraosReader().ListaFretes(new List<int> { inverno.Id, semFrete.Id });
                // Listing by ids ignores year and safra but still drops the slip with no freight,
                // leaving inverno's 300.
                Assert.Equal((inverno.Id, 300m), (identificados.Fretes.Single().IdRomaneio, identificados.ValorTotal));
                Assert.Empty(new FretesDeGraosReader().ListaFretes(banco.Ano + 1, "VERÃO").Fretes);
            });
        }

        [Fact]
        public void cargas_por_lavoura_da_cultura_no_ano_com_sacas_por_hectare()
        {
            NumaTransacao((repositorio, grava) =>
            {
                var fazenda = new Fazenda { IdEmpresa = 1, Nome = "Fazenda Serra", IdUnidadeDeNegocio = 1, Ativa = 1 };
                var soja = new CulturaEntity { Nome = "SOJA", Ativo = true };
                var milho = new CulturaEntity { Nome = "MILHO", Ativo = true };
                grava(new BasicEntity[] { fazenda, soja, milho });
                var norte = new Talhao { IdAnoAgricola = banco.Ano, IdFazenda = fazenda.Id, Codigo = "T1", Nome = "Norte", AreaUtil = 40m };
                var sul = new Talhao { IdAnoAgricola = banco.Ano, IdFazenda = fazenda.Id, Codigo = "T2", Nome = "Sul", AreaUtil = 20m };
                grava(new BasicEntity[] { norte, sul });
                // Every field gets Produtividade 60, yet the load-less Sul field reports 0 sacks,
                // so the per-field figure comes from the loads rather than from Produtividade.
                Func<Talhao, int, decimal, Lavoura> lavoura = (talhao, cultura, area) => new Lavoura
                {
                    IdAnoAgricola = banco.Ano, Safra = "VERÃO", IdFazenda = fazenda.Id, IdTalhao = talhao.Id, IdCentroDeCusto = 1,
                    Area = area, IdCultura = cultura, IdEmpresa = 1, Situacao = true, Produtividade = 60m
                };
                var lavouraNorte = lavoura(norte, soja.Id, 40m);
                var lavouraSul = lavoura(sul, soja.Id, 20m);
                // A corn field on the Sul plot, used to show that fields of other cultures are
                // left out.
                var lavouraMilho = lavoura(sul, milho.Id, 20m);
                grava(new BasicEntity[] { lavouraNorte, lavouraSul, lavouraMilho });
                Func<Lavoura, int, RomaneioEntity> carga = (l, peso) =>
                {
                    var r = Romaneio(new DateTime(2025, 2, 20), banco.Silo, 14m, peso);
                    r.TipoDeOrigem = "LAVOURA"; r.IdLavoura = l.Id;
                    return r;
                };
                // Two loads of 72000 kg on Norte and one of 50000 kg on the corn field.
                grava(new[] { carga(lavouraNorte, 72000), carga(lavouraNorte, 72000), carga(lavouraMilho, 50000) });

                var relatorio = new CargasPorLavouraReader().ConsultaRelatorio(soja.Id, banco.Ano);
                // Norte: 144000 kg over 40 ha is 3600 kg/ha, or 60 sacks of 60 kg. The soy field
                // on Sul has no loads but is still listed with zeros, and the corn field is
                // absent.
                Assert.Equal(new[] { ("Norte", 2, 144000m, 60m), ("Sul", 0, 0m, 0m) },
                             relatorio.Lavouras.Select(l => (l.Talhao, l.NumeroDeCargas, l.PesoLiquido, l.SacasPorHectare)).ToArray());
                // The totals use the area of both soy fields, 40 + 20 = 60 ha: 144000 kg / 60 ha =
                // 2400 kg/ha, or 40 sacks. The corn load's 50000 kg is not counted.
                Assert.Equal((2, 60m, 144000m, 40m), (relatorio.NumeroDeCargas, relatorio.Area, relatorio.PesoLiquido, relatorio.SacasPorHectare));
                // The next year has no fields, so the report has no rows.
                Assert.Empty(new CargasPorLavouraReader().ConsultaRelatorio(soja.Id, banco.Ano + 1).Lavouras);
            });
        }

        [Fact]
        public void irpf_do_frete_pelas_contas_vinculadas_substituido_na_alteracao_e_nao_no_periodo_encerrado()
        {
            // The finally block clears the cache again after the rollback, so later tests do not
            // read the IRPF parameters that were undone.
            try
            {
                NumaTransacao((repositorio, grava) =>
                {
                    var contaIrpf = new ContaIRPFEntity { Nome = "DESPESAS COM FRETES" };
                    // Turns IRPF on and sets a closing date that falls between the two entries
                    // created below.
                    grava(new BasicEntity[] { contaIrpf, new ParametroDeSistemaEntity { Nome = "IRPF_ATIVADO", Valor = "S" },
                                              new ParametroDeSistemaEntity { Nome = "DATA_ENCERRAMENTO_IRPF", Valor = "31/12/2024" } });
                    // Only the freight account is linked to the IRPF account, so only the debit
                    // side should produce an IRPF posting.
                    var fretes = new ContaContabilEntity { Nome = "FRETES DE GRÃOS", CodigoReduzido = 4101, Grau = 5, IdContaIRPF = contaIrpf.Id };
                    var aPagar = new ContaContabilEntity { Nome = "FRETES A PAGAR", CodigoReduzido = 2101, Grau = 5 };
                    grava(new BasicEntity[] { fretes, aPagar });
                    // Clears the cached parameters, so the IRPF service reads the two rows just
                    // written.
                    DataAccess.Cache.CacheProvider.RecuperaCache(BancoDeGraosFixture.Banco).ParametrosDeSistema = null;
                    // Each call books 600 debit to freight and 600 credit to payables under origin
                    // FreteDeGraos 1. Both entries therefore share one origin.
                    Func<DateTime, Domain.ContabilidadeGerencial.LancamentoContabilBO> frete = data =>
                    {
                        var l = new Domain.ContabilidadeGerencial.LancamentoContabilBO { DataReferencia = data, IdEmpresa = 1, IdAnoAgricola = banco.Ano, Historico = "FRETE",
                                                                                         Origem = "FreteDeGraos", IdOrigem = 1, Valor = 600m, Repositorio = repositorio };
                        l.AdicionaPartida(new Domain.ContabilidadeGerencial.LancamentoContabilBO.Partida { IdContaContabil = fretes.Id, ValorDebito = 600m });
                        l.AdicionaPartida(new Domain.ContabilidadeGerencial.LancamentoContabilBO.Partida { IdContaContabil = aPagar.Id, ValorCredito = 600m });
                        repositorio.LancamentosContabeis.Salva(l);
                        return l;
                    };
                    var aberto = frete(new DateTime(2025, 3, 20));
                    var encerrado = frete(new DateTime(2024, 12, 1));
                    repositorio.SubmitChanges();
                    var servico = new Domain.IRPF.LancamentoIRPFService(repositorio);
                    servico.AtualizaLancamentoIRPF(new List<Domain.ContabilidadeGerencial.LancamentoContabilBO> { aberto, encerrado });
                    // The second call, for an entry that already has its IRPF record, must not add
                    // another.
                    servico.AtualizaLancamentoIRPF(new List<Domain.ContabilidadeGerencial.LancamentoContabilBO> { aberto });

                    var db = WorkingUnit.GetDb();
                    var irpf = db.GetTable<LancamentoIRPFEntity>().Where(l => l.IdOrigem == aberto.Id || l.IdOrigem == encerrado.Id).ToList();
                    // Only the open-period entry gets an IRPF record; the entry dated before the
                    // closing date gets none.
                    Assert.Equal((aberto.Id, 600m), irpf.Select(l => (l.IdOrigem, l.Valor)).Single());
                    var idIrpf = irpf.Single().Id;
                    var partida = db.GetTable<PartidaDeLancamentoIRPFEntity>().Where(p => p.IdLancamentoIRPF == idIrpf).ToList().Single();
                    // The single posting debits the linked IRPF account for 600, has no credit,
                    // and points back to the accounting entry.
                    Assert.Equal((contaIrpf.Id, (decimal?)600m, (decimal?)null, aberto.Id), (partida.IdContaIRPF, partida.ValorDebito, partida.ValorCredito, partida.IdLancamentoProvisao));

                    // A slip's update deletes its entries by origin and writes new ones: the old
                    // IRPF entry goes with its entry, and deleting the new one leaves none.
                    repositorio.LancamentosContabeis.Exclui("FreteDeGraos", 1);
                    var novo = frete(new DateTime(2025, 3, 21));
                    repositorio.SubmitChanges();
                    servico.AtualizaLancamentoIRPF(new List<Domain.ContabilidadeGerencial.LancamentoContabilBO> { novo });
                    // The whole table is checked: only the new entry's IRPF record is left.
                    Assert.Equal(novo.Id, db.GetTable<LancamentoIRPFEntity>().ToList().Single().IdOrigem);
                    Assert.Single(db.GetTable<PartidaDeLancamentoIRPFEntity>().ToList());
                    repositorio.LancamentosContabeis.Exclui(novo.Id);
                    // The IRPF record is deleted by the id of its accounting entry; after
                    // SubmitChanges neither records nor postings remain.
                    repositorio.LancamentosIRPF.ExcluiLancamentoDaOrigem(novo.Id);
                    repositorio.SubmitChanges();
                    Assert.Empty(db.GetTable<LancamentoIRPFEntity>().ToList());
                    Assert.Empty(db.GetTable<PartidaDeLancamentoIRPFEntity>().ToList());
                });
            }
            finally
            {
                // Clears the cache once more, so later tests do not see the IRPF parameters that
                // the rollback undid.
                DataAccess.Cache.CacheProvider.RecuperaCache(BancoDeGraosFixture.Banco).ParametrosDeSistema = null;
            }
        }
    }
}
