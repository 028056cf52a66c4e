/*
 * Walks purchase requisitions through the service's batch operations and list queries. Nova
 * creates a requisition with two items, the fixture's fertiliser and a free-text item. EmLote
 * applies a step to every requisition of a batch in one transaction, for states the tests set
 * directly. Lote sends the ids as a JSON body to a service batch method and throws its message on
 * refusal. The class fixture is shared, so the checks filter by each test's own ids or date range.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DataAccess.Context;
using DataAccess.Entity;
using DataAccess.Reader;
using DataTransfer.DTO;
using Domain.Compras;
using Xunit;

namespace Tests.ComprasAPI
{
    /// <summary>
    /// Purchase requisitions: the approval workflow the batch operations run, closing
    /// the purchase, and the lists the screens read.
    /// </summary>
    public class RequisicoesDeComprasTests : IClassFixture<BancoDeComprasFixture>
    {
        private readonly BancoDeComprasFixture banco;

        public RequisicoesDeComprasTests(BancoDeComprasFixture banco)
        {
            this.banco = banco;
        }

        /// <summary>
        /// Runs one step as the fixture session's user in its own transaction, committed on success
        /// and rolled back on any exception before it is rethrown.
        /// </summary>
        private T NaSessao<T>(Func<Repositorio, T> acao)
        {
            try
            {
                WorkingUnit.Init(banco.Sessao);
                WorkingUnit.StartTransaction();
                var resultado = acao(new Repositorio());
                WorkingUnit.CommitTransaction();
                return resultado;
            }
            catch
            {
                WorkingUnit.RollbackTransaction();
                throw;
            }
            finally
            {
                WorkingUnit.FinalizeWork();
            }
        }

        private int Nova(DateTime data, decimal quantidade) => NaSessao(repositorio =>
        {
            // A fresh Guid per requisition, and the repository is set before Atualiza copies in
            // the DTO.
            var requisicao = new RequisicaoDeCompraBO { Uid = Guid.NewGuid(), Repositorio = repositorio };
            requisicao.Atualiza(new RequisicaoDeCompraDTO { IdEmpresa = banco.Empresa, Data = data, Itens = { new RequisicaoDeCompraDTO.ItemDTO { IdItemDeEstoque = banco.Adubo, Quantidade = quantidade },
                                                                                                                new RequisicaoDeCompraDTO.ItemDTO { Descricao = "LONA", Quantidade = 2 } } });
            repositorio.RequisicoesDeCompras.SalvaRequisicao(requisicao);
            repositorio.SubmitChanges();
            return requisicao.Id;
        });

        /// <summary>As the batch operations do: all the ids or none, each requisition through the step.</summary>
        private void EmLote(List<int> ids, Action<RequisicaoDeCompraBO> passo) => NaSessao(repositorio =>
        {
            // Any id not found makes the counts differ, and the whole batch is refused before a
            // step runs.
            var requisicoes = repositorio.RequisicoesDeCompras.ListaRequisicoes(ids);
            if (requisicoes.Count != ids.Count) throw new Exception("Requisição não encontrada!");
            repositorio.Associa(requisicoes);
            requisicoes.ForEach(passo);
            // All requisitions are saved and submitted together, so the step's changes land in one
            // commit.
            repositorio.RequisicoesDeCompras.SalvaRequisicoes(requisicoes);
            repositorio.SubmitChanges();
            return 0;
        });

        private readonly VeldeVik.services.ComprasAPIService servico = new VeldeVik.services.ComprasAPIService();

        private static System.IO.Stream corpo(object conteudo) => new System.IO.MemoryStream(System.Text.Encoding.UTF8.GetBytes(Newtonsoft.Json.JsonConvert.SerializeObject(conteudo)));

        private static T dados<T>(ApiResponseDTO resposta)
        {
            Assert.True(resposta.IsSucesso, resposta.Mensagem);
            return Newtonsoft.Json.JsonConvert.DeserializeObject<T>(resposta.Dados);
        }

        /// <summary>A batch operation of the service on the ids, its refusal thrown.</summary>
        private void Lote(Func<string, System.IO.Stream, ApiResponseDTO> operacao, List<int> ids)
        {
            var resposta = operacao(banco.Sessao, corpo(ids));
            if (!resposta.IsSucesso)
                throw new Exception(resposta.Mensagem);
        }

        [Fact]
        public void requisicao_segue_o_fluxo_de_aprovacao_e_passos_fora_de_ordem_sao_recusados()
        {
            var id = Nova(new DateTime(2025, 10, 1), 30);
            var ids = new List<int> { id };
            Func<string> situacao = () => NaSessao(r => r.RequisicoesDeCompras.ConsultaRequisicao(id).SituacaoDaRequisicao);

            // A new requisition is not awaiting pre-approval, so pre-approving it is refused.
            Assert.Equal($"Requisição {id} não está aguardando pré-aprovação!", Assert.Throws<Exception>(() => Lote(servico.PreAprovaRequisicoesDeCompras, ids)).Message);
            // Closing the purchase requires an approved requisition.
            Assert.Equal($"Requisição {id} não aprovada!", Assert.Throws<Exception>(() => Lote(servico.AtribuiSituacaoDeCompraEncerradaEmRequisicoes, ids)).Message);
            // The pre-approval request sets the next state (SolicitaPreAprovacaoDeRequisicaoDeCompra).
            EmLote(ids, r => r.SituacaoDaRequisicao = "Aguardando pré-aprovação");
            Lote(servico.PreAprovaRequisicoesDeCompras, ids);
            // Pre-approval leaves it awaiting action before approval, a state that Aprova still
            // refuses.
            Assert.True(NaSessao(r => r.RequisicoesDeCompras.ConsultaRequisicao(id).IsAguardandoProvidenciasParaAprovacao));
            Assert.Equal($"Requisição {id} não está aguardando aprovação!", Assert.Throws<Exception>(() => Lote(servico.AprovaRequisicoesDeCompras, ids)).Message);
            EmLote(ids, r => r.SituacaoDaRequisicao = "Aguardando aprovação");
            Lote(servico.AprovaRequisicoesDeCompras, ids);
            Assert.Equal("Aprovada", situacao());

            // An unknown id refuses the whole batch.
            Assert.Equal("Requisição não encontrada!", Assert.Throws<Exception>(() => Lote(servico.AtribuiSituacaoDeCompraEncerradaEmRequisicoes, new List<int> { id, 9999 })).Message);
            // The refused batch left the known requisition unchanged.
            Assert.False(NaSessao(r => r.RequisicoesDeCompras.ConsultaRequisicao(id).IsCompraEncerrada));
            Lote(servico.AtribuiSituacaoDeCompraEncerradaEmRequisicoes, ids);
            Assert.True(NaSessao(r => r.RequisicoesDeCompras.ConsultaRequisicao(id).IsCompraEncerrada));
            // Undoing the close returns the requisition to not closed.
            Lote(servico.DesfazSituacaoDeCompraEncerradaEmRequisicoes, ids);
            Assert.False(NaSessao(r => r.RequisicoesDeCompras.ConsultaRequisicao(id).IsCompraEncerrada));
        }

        [Fact]
        public void requisicoes_listadas_por_filtro_em_aberto_e_sem_mapa()
        {
            var aprovada = Nova(new DateTime(2025, 11, 3), 10);
            var pendente = Nova(new DateTime(2025, 11, 5), 20);
            EmLote(new List<int> { aprovada }, r => r.SituacaoDaRequisicao = "Aprovada");

            // Only this test's requisitions, dated in November.
            var filtro = new FiltroDeRequisicoesDeComprasDTO { DataInicial = new DateTime(2025, 11, 1), DataFinal = new DateTime(2025, 11, 30) };
            // Both requisitions are listed, the earlier one first.
            Assert.Equal(new[] { aprovada, pendente }, dados<List<RequisicaoDeCompraDTO>>(servico.ListaRequisicoesDeCompras(banco.Sessao, corpo(filtro))).Select(q => q.Id));
            filtro.SituacaoDaRequisicao = "Aprovada";
            Assert.Equal(new[] { aprovada }, dados<List<RequisicaoDeCompraDTO>>(servico.ListaRequisicoesDeCompras(banco.Sessao, corpo(filtro))).Select(q => q.Id));
            // Only the approved requisition counts as open for the company; the pending one does
            // not.
            var emAberto = dados<List<RequisicaoDeCompraDTO>>(servico.ListaRequisicoesDeComprasEmAberto(banco.Sessao, banco.Empresa.ToString())).Select(q => q.Id).ToList();
            Assert.Contains(aprovada, emAberto);
            Assert.DoesNotContain(pendente, emAberto);
            // Requisitions of the other company are kept apart, so its list is empty.
            Assert.Empty(dados<List<RequisicaoDeCompraDTO>>(servico.ListaRequisicoesDeComprasEmAberto(banco.Sessao, banco.OutraEmpresa.ToString())));
            Assert.Null(dados<RequisicaoDeCompraDTO>(servico.ConsultaRequisicaoDeCompra(banco.Sessao, "9999")));

            // Once a map holds one of its items, only the other item is still without a map.
            var itens = dados<RequisicaoDeCompraDTO>(servico.ConsultaRequisicaoDeCompra(banco.Sessao, aprovada.ToString())).Itens;
            NaSessao(r =>
            {
                var mapa = new MapaDeCotacoesBO { Repositorio = r };
                // The map takes the approved requisition's first item with quantity 10.
                mapa.Atualiza(new MapaDeCotacoesDTO { IdEmpresa = banco.Empresa, Data = new DateTime(2025, 11, 6), Itens = { new MapaDeCotacoesDTO.ItemDTO { IdItemDeRequisicao = itens[0].Id, Quantidade = 10 } } });
                r.MapasDeCotacoes.SalvaMapa(mapa);
                r.SubmitChanges();
                return 0;
            });
            // Narrowed to this test's ids because the shared database holds requisitions from
            // other tests.
            var semMapa = dados<List<RequisicaoDeCompraDTO>>(servico.ListaRequisicoesDeComprasSemMapa(banco.Sessao)).Single(q => q.Id == aprovada || q.Id == pendente);
            Assert.Equal((aprovada, itens[1].Id), (semMapa.Id, semMapa.Itens.Single().Id));
        }
    }
}
