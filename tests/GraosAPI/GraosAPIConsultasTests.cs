/*
 * Calls the grain service's query and save endpoints with the string and stream arguments it
 * takes, against the shared fixture database. Grava commits rows the service will read; they are
 * never rolled back, so each test keeps its data apart with its own safra code, such as G1, G3 or
 * G9. Request bodies come from corpo, which serializes an object to JSON, or from texto, which
 * sends raw text so that a malformed body can be tried. Responses go through dados, which asserts
 * success and deserializes Dados, or through erro, which asserts failure and returns the message.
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
    /// GraosAPIService's freight, loads per field, gradings, reception cost tables,
    /// storage costs, storage contracts and estimated costs, called as the REST host calls them, on a fresh TESTE_GRAOS_API database with slips
    /// written past the repository.
    /// </summary>
    public class GraosAPIConsultasTests : IClassFixture<BancoDeGraosFixture>
    {
        /// <summary>
        /// Shared by every test of the class; it supplies the session, agricultural year, item and
        /// location ids used in all calls.
        /// </summary>
        private readonly BancoDeGraosFixture banco;
        private readonly GraosAPIService servico = new GraosAPIService();

        public GraosAPIConsultasTests(BancoDeGraosFixture banco)
        {
            this.banco = banco;
        }

        /// <summary>
        /// The JSON is written to a new MemoryStream positioned at zero, so the service reads the
        /// whole body from the start.
        /// </summary>
        private static Stream corpo(object conteudo) => new MemoryStream(Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(conteudo)));

        /// <summary>
        /// The text is sent as is, which lets a test send a body that does not deserialize to the
        /// type the endpoint expects.
        /// </summary>
        private static Stream texto(string conteudo) => new MemoryStream(Encoding.UTF8.GetBytes(conteudo));

        /// <summary>
        /// When IsSucesso is false the assertion carries the service's Mensagem, so a failing call
        /// reports why it failed before any deserialization is attempted.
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
        /// Every entity is queued on the table of its runtime type and all are committed in one
        /// SubmitChanges. The tests then read the generated Id from the same objects. The finally
        /// block finalizes the work unit even when an insert throws.
        /// </summary>
        private void Grava(params BasicEntity[] linhas)
        {
            try
            {
                // The unit is bound to the fixture's database name rather than to a session.
                WorkingUnit.InitWithoutSession(BancoDeGraosFixture.Banco);
                var db = WorkingUnit.GetDb();
                foreach (var linha in linhas)
                    db.GetTable(linha.GetType()).InsertOnSubmit(linha);
                db.SubmitChanges();
            }
            finally
            {
                WorkingUnit.FinalizeWork();
            }
        }

        /// <summary>
        /// Builds a soy slip delivered to the silo in the fixture's year, with a fixed state
        /// registration. The origin becomes LAVOURA when a field id is given and PRODUTOR
        /// otherwise: Romaneio("G3", 36000, 0m, lavoura.Id) gives a LAVOURA slip tied to that
        /// field.
        /// </summary>
        private RomaneioEntity Romaneio(string safra, int peso, decimal frete, int? idLavoura = null) => new RomaneioEntity
        {
            Data = new DateTime(2025, 3, 10), IdAnoAgricola = banco.Ano, Safra = safra, IdItemDeEstoque = banco.Soja, TipoDeOrigem = idLavoura == null ? "PRODUTOR" : "LAVOURA",
            IdLavoura = idLavoura, InscricaoEstadual = "1", IdLocalDestino = banco.Silo, PesoLiquidoDestino = peso, ValorLiquidoFrete = frete
        };

        [Fact]
        public void fretes_por_ano_e_safra_e_por_ids()
        {
            var a = Romaneio("G1", 30000, 900m);
            // A slip with zero freight, so it is not expected in either freight listing.
            var b = Romaneio("G1", 20000, 0m);
            Grava(a, b);
            // Only slip a comes back, because b has no freight, and ValorTotal equals a's 900.
            var fretes = dados<FretesDeGraosDTO>(servico.ListaFretes(banco.Sessao, banco.Ano.ToString(), "G1"));
            Assert.Equal((a.Id, 900m), (fretes.Fretes.Single().IdRomaneio, fretes.ValorTotal));
            // Both ids are sent, but only a is returned, because b's freight is zero.
            Assert.Equal(a.Id, dados<FretesDeGraosDTO>(servico.ListaFretesIdentificados(banco.Sessao, corpo(new[] { a.Id, b.Id }))).Fretes.Single().IdRomaneio);
            // An object where an array of ids is expected makes the call fail with a non-empty
            // message.
            Assert.NotEmpty(erro(servico.ListaFretesIdentificados(banco.Sessao, texto("{\"ids\": 1}"))));
            Assert.False(servico.ListaFretes("sessao-inexistente", banco.Ano.ToString(), "G1").IsSucesso);
        }

        [Fact]
        public void cargas_por_lavoura_da_cultura_no_ano()
        {
            var fazenda = new Fazenda { IdEmpresa = 1, Nome = "Fazenda G3", IdUnidadeDeNegocio = 1, Ativa = 1 };
            var cultura = new CulturaEntity { Nome = "SOJA G3", Ativo = true };
            // The farm and the culture are committed first, so their generated ids exist before
            // the plot and then the field refer to them.
            Grava(fazenda, cultura);
            var talhao = new Talhao { IdAnoAgricola = banco.Ano, IdFazenda = fazenda.Id, Codigo = "G3", Nome = "Leste", AreaUtil = 10m };
            Grava(talhao);
            var lavoura = new Lavoura { IdAnoAgricola = banco.Ano, Safra = "G3", IdFazenda = fazenda.Id, IdTalhao = talhao.Id, IdCentroDeCusto = 1, Area = 10m,
                                        IdCultura = cultura.Id, IdEmpresa = 1, Situacao = true };
            Grava(lavoura);
            Grava(Romaneio("G3", 36000, 0m, lavoura.Id));
            var relatorio = dados<CargasPorLavouraDTO>(servico.ListaCargasPorLavoura(banco.Sessao, cultura.Id.ToString(), banco.Ano.ToString()));
            // One load of 36000 kg on 10 ha gives 3600 kg/ha, and the expected 60 sacks per
            // hectare agrees with sacks of 60 kg.
            Assert.Equal(("Leste", 1, 36000m, 60m), relatorio.Lavouras.Select(l => (l.Talhao, l.NumeroDeCargas, l.PesoLiquido, l.SacasPorHectare)).Single());
            Assert.False(servico.ListaCargasPorLavoura("sessao-inexistente", cultura.Id.ToString(), banco.Ano.ToString()).IsSucesso);
        }

        [Fact]
        public void classificacao_salva_listada_e_ticket_vinculado_uma_vez()
        {
            // The weighing the classification links to; its ticket number 77 reappears in the
            // listing and in the duplicate error.
            var pesagem = new PesagemEntity { IdBalanca = 4, NumeroDoTicket = 77, DataEHoraDaEntrada = new DateTime(2025, 5, 2, 7, 0, 0), PesoNaEntrada = 40000m };
            Grava(pesagem);
            var dto = new ClassificacaoDeProdutoDTO { Data = new DateTime(2025, 5, 2), IdItemDeEstoque = banco.Soja, IdPesagem = pesagem.Id, PercentagemDeUmidade = 16m };
            var id = dados<IdentificadorDTO>(servico.SalvaClassificacaoDeProduto(banco.Sessao, corpo(dto))).Id;
            var lidas = dados<List<ClassificacaoDeProdutoDTO>>(servico.ListaClassificacoesDeProdutos(banco.Sessao, corpo(new FiltroDeClassificacoesDeProdutosDTO { IdPesagem = pesagem.Id })));
            // NumeroDoTicket is not set on the DTO, so the 77 read back comes from the linked
            // weighing.
            Assert.Equal((id, (int?)77, 16m), lidas.Select(c => (c.Id, c.NumeroDoTicket, c.PercentagemDeUmidade)).Single());
            // Saving the same DTO again, still without an Id, is refused because its weighing's
            // ticket is already linked to the first classification.
            Assert.Equal("O ticket 77 já foi vinculado a outra classificação!", erro(servico.SalvaClassificacaoDeProduto(banco.Sessao, corpo(dto))));
            // A DTO carrying an Id that matches no record is refused instead of being inserted.
            Assert.Equal("Classificação do produto não encontrada!", erro(servico.SalvaClassificacaoDeProduto(banco.Sessao, corpo(new ClassificacaoDeProdutoDTO { Id = id + 100 }))));
        }

        [Fact]
        public void custos_estimados_sem_custo_cadastrado_sao_recusados()
        {
            // A safra with no estimates yields an empty list rather than a failure.
            Assert.Empty(dados<List<CustoEstimadoDeProdutoAgricolaDTO>>(servico.ListaCustosEstimadosDeProdutosAgricolas(banco.Sessao, banco.Ano.ToString(), "G9")));
            // The save fails because no unit cost is on record for the product.
            Assert.Equal("Custo unitário de produto não encontrado!",
                         erro(servico.SalvaCustosEstimadosDeProdutosAgricolas(banco.Sessao, corpo(new[] { new CustoEstimadoDeProdutoAgricolaDTO { IdAnoAgricola = banco.Ano, Safra = "G9", IdProduto = banco.Soja, CustoUnitario = 1.2m } }))));
        }

        [Fact]
        public void tabelas_de_custos_de_recepcao_listadas_e_desconhecida_recusada()
        {
            // Only success and a non-null list are checked, so the test holds whether or not any
            // table exists.
            Assert.NotNull(dados<List<DataTransfer.Proxy.TabelaDeCustosDeRecepcaoProxy>>(servico.ListaTabelasDeCustosDeRecepcao(banco.Sessao)));
            Assert.Equal("Tabela não encontrada!", erro(servico.SalvaTabelaDeCustosDeRecepcao(banco.Sessao, corpo(new TabelaDeCustosDeRecepcaoDTO { Id = 999 }))));
        }

        [Fact]
        public void custos_listados_e_custo_desconhecido_nao_vai_para_o_faturamento()
        {
            // This test writes no rows, so the four stock amounts, expected in ascending order,
            // depend on what the shared database already holds for the silo.
            var custos = dados<List<CustoDeArmazenagemDTO>>(servico.ListaCustosDeArmazenagem(banco.Sessao, corpo(new FiltroDeCustosDeArmazenagemDTO { IdsLocaisDeArmazenagem = new List<int> { banco.Silo } })));
            Assert.Equal(new[] { 10000, 20000, 30000, 40000 }, custos.Select(c => (int)c.Estoque).ToArray());
            // An id with no cost record makes the billing call fail before anything is sent.
            Assert.Equal("Falha ao recuperar os registros de custos de armazenagem!",
                         erro(servico.EnviaCustosDeArmazenagemParaFaturamento(banco.Sessao, corpo(new[] { 99999 }))));
        }

        [Fact]
        public void contratos_listados_e_contrato_desconhecido_recusado()
        {
            // Lookup takes the id as a path-style string and delete takes it as a JSON number
            // body; both report the same message for an unknown contract.
            Assert.Equal("Contrato de armazenagem não encontrado!", erro(servico.ConsultaContratoDeArmazenagem(banco.Sessao, "999")));
            Assert.Equal("Contrato de armazenagem não encontrado!", erro(servico.ExcluiContratoDeArmazenagem(banco.Sessao, corpo(999))));
            Assert.True(servico.ListaContratosDeArmazenagem(banco.Sessao).IsSucesso);
        }
    }
}
