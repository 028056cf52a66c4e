/*
 * Drives the save, duplicate check and delete endpoints for incoming slips, then checks their
 * effects by querying tables directly through NoBanco. The main test follows one slip through its
 * first save, a duplicate check, an update and a delete, checking the stock movement and the
 * freight accounting entry after each step. Transportador must run first: it writes the carrier
 * and the accounts and parameters that freight entries are posted to. The second test checks that
 * an unknown id and an incomplete slip are refused and that nothing reaches the slip table.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using DataAccess.Context;
using DataAccess.Entity;
using DataTransfer.DTO;
using Domain.entity;
using Infra.Type;
using Newtonsoft.Json;
using VeldeVik.services;
using Xunit;

namespace Tests.GraosAPI
{
    /// <summary>
    /// The slip jobs of GraosAPIService, called as the REST host calls them, on a fresh
    /// TESTE_GRAOS_API database.
    /// </summary>
    public class GraosAPIServiceTests : IClassFixture<BancoDeGraosFixture>
    {
        private readonly BancoDeGraosFixture banco;
        /// <summary>
        /// xUnit builds a new class instance for each test, so each test gets its own service
        /// object.
        /// </summary>
        private readonly GraosAPIService servico = new GraosAPIService();

        public GraosAPIServiceTests(BancoDeGraosFixture banco)
        {
            this.banco = banco;
        }

        private static Stream corpo(object conteudo) => new MemoryStream(Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(conteudo)));

        /// <summary>
        /// On failure the assertion shows the service's Mensagem, which makes a refused save
        /// readable in the test output.
        /// </summary>
        private static T dados<T>(ApiResponseDTO resposta)
        {
            Assert.True(resposta.IsSucesso, resposta.Mensagem);
            return JsonConvert.DeserializeObject<T>(resposta.Dados);
        }

        private static string erro(ApiResponseDTO resposta)
        {
            Assert.False(resposta.IsSucesso);
            return resposta.Mensagem;
        }

        /// <summary>
        /// Opens a sessionless unit on the fixture database and always finalizes it, even when the
        /// query throws. The unit is finalized before NoBanco returns, so callers materialize their
        /// results with ToList inside the lambda.
        /// </summary>
        private T NoBanco<T>(Func<System.Data.Linq.DataContext, T> consulta)
        {
            try
            {
                WorkingUnit.InitWithoutSession(BancoDeGraosFixture.Banco);
                return consulta(WorkingUnit.GetDb());
            }
            finally
            {
                WorkingUnit.FinalizeWork();
            }
        }

        /// <summary>
        /// A carrier and the freight accounts, written past the repository.
        /// </summary>
        private int Transportador()
        {
            return NoBanco(db =>
            {
                var transportador = new ClienteFornecedorEntity { Nome = "TRANSPORTES SUL", Cnpj = "55666777000188", Ativo = true };
                db.GetTable<ClienteFornecedorEntity>().InsertOnSubmit(transportador);
                db.GetTable<ContaContabilEntity>().InsertOnSubmit(new ContaContabilEntity { Nome = "FRETES DE GRÃOS", CodigoReduzido = 4101, Grau = 5 });
                db.GetTable<ContaContabilEntity>().InsertOnSubmit(new ContaContabilEntity { Nome = "FRETES A PAGAR", CodigoReduzido = 2101, Grau = 5 });
                // The parameter values are the CodigoReduzido of the two accounts above, which is
                // how freight entries find their debit and credit accounts.
                db.GetTable<ParametroDeSistemaEntity>().InsertOnSubmit(new ParametroDeSistemaEntity { Nome = "CONTA_CONTABIL_FRETES_DE_GRAOS", Valor = "4101" });
                db.GetTable<ParametroDeSistemaEntity>().InsertOnSubmit(new ParametroDeSistemaEntity { Nome = "CONTA_CONTABIL_FRETES_A_PAGAR", Valor = "2101" });
                db.SubmitChanges();
                // Drops the cached system parameters, so the service reads the two new parameter
                // rows on its next access.
                DataAccess.Cache.CacheProvider.RecuperaCache(BancoDeGraosFixture.Banco).ParametrosDeSistema = null;
                return transportador.Id;
            });
        }

        [Fact]
        public void romaneio_salvo_com_movimento_e_frete_verificado_alterado_e_excluido()
        {
            var transportador = Transportador();
            var romaneio = new RomaneioDeEntradaDTO
            {
                Data = new DateTime(2025, 3, 20), IdAnoAgricola = banco.Ano, Safra = "VERÃO", IdItemDeEstoque = banco.Soja, TipoDeOrigem = "PRODUTOR",
                InscricaoEstadual = "7788", NumeroRomaneioOrigem = 900, NumeroNotaFiscalOrigem = "4455", IdLocalDestino = banco.Armazem,
                PesoLiquidoDestino = 12000, PercentagemDeUmidade = 14m, IdTransportador = transportador, ValorLiquidoFrete = 600m
            };
            var id = dados<IdentificadorDTO>(servico.SalvaRomaneioDeEntrada(banco.Sessao, corpo(romaneio))).Id;
            // Both lambdas query again on every call, so each assertion sees the state after the
            // latest service call.
            Func<List<MovimentoDeEstoque>> movimentos = () => NoBanco(db => db.GetTable<MovimentoDeEstoque>().Where(m => m.Origem == "Romaneio" && m.IdOrigem == id).ToList());
            Func<string, List<LancamentoContabilEntity>> lancamentos = origem => NoBanco(db => db.GetTable<LancamentoContabilEntity>().Where(l => l.Origem == origem && l.IdOrigem == id).ToList());
            // The save produced exactly one ENTRADA movement for the full 12000 net weight, into
            // the slip's destination.
            Assert.Equal(("ENTRADA", 12000m, banco.Armazem), movimentos().Select(m => (m.Natureza, m.Quantidade, m.IdLocal)).Single());
            Assert.Equal(600m, lancamentos("FreteDeGraos").Single().Valor);
            // The 600 freight is booked only under origin FreteDeGraos; the slip itself produces
            // no accounting entry.
            Assert.Empty(lancamentos("Romaneio"));

            // Its documents clash with a new slip of the same producer; other numbers pass.
            var documentos = new DocumentosDeRomaneioDTO { IdAnoAgricola = banco.Ano, InscricaoEstadual = "7788", NumeroRomaneioOrigem = 900, NumeroNotaFiscalOrigem = "4455" };
            // Removing carriage returns and trailing whitespace makes the comparison hold under
            // either newline convention.
            Assert.Equal("Romaneio 900 já lançado em 2024/2025 - VERÃO - SOJA EM GRÃOS!\nNota Fiscal 4455 já lançada!",
                         erro(servico.VerificaDuplicidadesEmRomaneio(banco.Sessao, corpo(documentos))).Replace("\r", "").TrimEnd());
            documentos.NumeroRomaneioOrigem = 901; documentos.NumeroNotaFiscalOrigem = "4456";
            // Changing only the slip and invoice numbers clears both clashes for the same
            // registration.
            Assert.True(servico.VerificaDuplicidadesEmRomaneio(banco.Sessao, corpo(documentos)).IsSucesso);

            // An update replaces the movement; a zero freight drops the freight entry.
            romaneio.Id = id; romaneio.PesoLiquidoDestino = 11500; romaneio.ValorLiquidoFrete = 0;
            // Sending the Id back updates the existing slip instead of creating another, and the
            // same Id is returned.
            Assert.Equal(id, dados<IdentificadorDTO>(servico.SalvaRomaneioDeEntrada(banco.Sessao, corpo(romaneio))).Id);
            Assert.Equal(11500m, movimentos().Single().Quantidade);
            Assert.Empty(lancamentos("FreteDeGraos"));

            Assert.True(servico.ExcluiRomaneio(banco.Sessao, corpo(id)).IsSucesso);
            Assert.Empty(movimentos());
            Assert.Empty(NoBanco(db => db.GetTable<RomaneioEntity>().Cast<RomaneioEntity>().Where(r => r.Id == id).ToList()));
            Assert.Equal("Romaneio não encontrado!", erro(servico.ExcluiRomaneio(banco.Sessao, corpo(id))));
        }

        [Fact]
        public void romaneio_desconhecido_ou_incompleto_e_recusado_sem_gravar()
        {
            // An Id that matches no slip is refused before the other fields are validated.
            Assert.Equal("Romaneio não encontrado!", erro(servico.SalvaRomaneioDeEntrada(banco.Sessao, corpo(new RomaneioDeEntradaDTO { Id = 999 }))));
            var incompleto = new RomaneioDeEntradaDTO { Data = new DateTime(2025, 3, 20), IdAnoAgricola = banco.Ano, Safra = "VERÃO", IdItemDeEstoque = banco.Soja,
                                                        TipoDeOrigem = "LAVOURA", IdLocalDestino = banco.Armazem, ValorLiquidoFrete = 10m };
            Assert.Equal(new[] { "Peso líquido no destino deve ser maior que zero!", "Lavoura de origem não informada!", "Transportador do frete não informado!" },
                         erro(servico.SalvaRomaneioDeEntrada(banco.Sessao, corpo(incompleto))).Split(new[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries));
            // The whole table is expected to be empty; the other test of this class deletes the
            // only slip it saves.
            Assert.Empty(NoBanco(db => db.GetTable<RomaneioEntity>().ToList()));
        }
    }
}
