/*
 * Reverses a feed batch's production in both stock and accounting, and replaces a batch's
 * ingredient list. EstornaProducao drives the reversal: it zeroes the produced quantity and saves
 * the batch, then atualizaEstoqueEstorno writes one opposite stock movement for each movement the
 * production had recorded. Those new movements feed contabilizaEstornoDaProducao, which turns them
 * into the debit and credit lines of one accounting entry. The shared repositorio field supplies
 * parameters, company, year, items and the final submit, while the DAO classes handle ingredients,
 * batches and stock movements.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DataAccess.Context;
using Domain.ContabilidadeGerencial;
using Domain.entity;
using Domain.Estoques;
using Domain.interfaces;
using DataAccess.Repository;
using DataAccess.Entity;
using DataAccess.DAO;

namespace BusinessObjects.manager
{
    public class BateladaDeRacaoManager
    {
        /// <summary>
        /// One repository instance is shared by every call on this manager, and
        /// contabilizaEstornoDaProducao assigns it to loaded objects that have none.
        /// </summary>
        private readonly IRepositorio repositorio = new Repositorio();

        public List<IngredienteDeBatelada> ListaIngredientes(int idBatelada)
        {
            return new IngredienteDeBateladaDAO().Lista(idBatelada);
        }

        /// <summary>
        /// Replaces the whole ingredient set of a batch: the stored rows are deleted and the given
        /// list is saved. The batch id comes only from the first element, so every element is
        /// expected to belong to that batch; with an empty list FirstOrDefault returns null and
        /// reading IdBatelada throws.
        /// </summary>
        public List<IngredienteDeBatelada> SalvaIngredientes(List<IngredienteDeBatelada> ingredientes)
        {
            var idBatelada = ingredientes.FirstOrDefault().IdBatelada;
            var ingredientesDaBatelada = new IngredienteDeBateladaDAO().Lista(idBatelada);
            IngredienteDeBateladaDAO.Delete(ingredientesDaBatelada);
            foreach (var ingrediente in ingredientes) 
            {
                // Ids are cleared after the old rows are deleted, so no element still points at a
                // deleted record when it is saved.
                ingrediente.Id = 0;
            }
            // Elements flagged IsSummary are left out, so only real ingredient rows are persisted
            // and returned.
            return IngredienteDeBateladaDAO.Save(ingredientes.Where(c=>c.IsSummary==false).ToList());
        }

        /// <summary>
        /// Order matters: the batch is saved with zero produced before the stock reversal, and the
        /// accounting step needs the movements that the stock step returns.
        /// </summary>
        public BateladaDeRacaoEntity EstornaProducao(BateladaDeRacaoEntity batelada, int idUsuario)
        {
            batelada.QuantidadeProduzida = 0;
            batelada = new BateladaDeRacaoDAO().Salva(batelada);
            var movimentosDeEstoque = atualizaEstoqueEstorno(batelada, idUsuario);
            contabilizaEstornoDaProducao(batelada, movimentosDeEstoque);
            return batelada;
        }

        void contabilizaEstornoDaProducao(BateladaDeRacaoEntity batelada, List<MovimentoDeEstoque> movimentosDeEstoque) 
        {
            MovimentoDeEstoque movimentoComItemDeRacao = null;
            // A result of 0 is treated as a missing parameter and stops the reversal before
            // anything is posted.
            int idEmpresa = repositorio.ParametrosDeSistema.ValorDeParametroAsInt("RACOES_ID_EMPRESA");
            if (idEmpresa == 0)
            {
                throw new Exception("O parâmetro de sistema que define a empresa responsável pela fábrica de rações não foi encontrado!");
            }
            var empresa = repositorio.Empresas.ConsultaEmpresa(idEmpresa);
            if (empresa == null)
            {
                throw new Exception("A empresa responsável pela fábrica de rações definida na tela de parâmetros não consta no cadastro!");
            }
            // The company keeps its own repository if it has one; otherwise it uses this
            // manager's.
            empresa.Repositorio = empresa.Repositorio ?? repositorio;

            var anoAgricola = repositorio.AnosAgricolas.ConsultaAnoAtual();
            if (anoAgricola == null)
            {
                throw new Exception("O ano atual para a contabilidade definido na tela de parâmetros não consta no cadastro!");
            }

            // The first movement whose item is the batch's produced item supplies the item name
            // and the total value of the entry. The entry built below requires such a movement to
            // exist.
            foreach (var movimento in movimentosDeEstoque)
            {
                if (movimento.IdItem == batelada.IdItemDeEstoque)
                {
                    movimentoComItemDeRacao = movimento;
                    break;
                }
            }
            // The history text uses the planned quantity and the production date, and
            // Origem/IdOrigem tie the entry back to the batch.
            var lancamentoContabil = new LancamentoContabilBO()
            {
                IdEmpresa = empresa.Id,
                IdAnoAgricola = anoAgricola.Id,
                DataReferencia = batelada.DataDeProducao,
                Historico = String.Format("Estorno da produção de {0} Kg de {1} em {2:dd/MM/yyyy}",
                                          batelada.QuantidadeAProduzir,
                                          movimentoComItemDeRacao.NomeDoItem,
                                          batelada.DataDeProducao),
                Valor = movimentoComItemDeRacao.Valor,
                NumeroDocumento = String.Format("Batelada {0}", batelada.NumeroDaBatelada),
                Origem = "BateladaDeRacao",
                IdOrigem = batelada.Id
            };
            foreach (var movimento in movimentosDeEstoque)
            {
                var itemDeEstoque = repositorio.ItensDeEstoque.Consulta(movimento.IdItem);
                if (itemDeEstoque == null)
                {
                    throw new Exception(String.Format("Item de estoque {0} não cadastrado!", movimento.IdItem));
                }
                if (itemDeEstoque.Repositorio == null)
                {
                    itemDeEstoque.Repositorio = repositorio;
                }

                // Each stock movement becomes one line on its item's stock group account: an
                // ENTRADA is a debit and a SAIDA is a credit. For example, reversing a batch gives
                // a credit for the feed leaving stock and debits for the ingredients coming back.
                var partida = new LancamentoContabilBO.Partida()
                {
                    IdLancamento = lancamentoContabil.Id,
                    IdContaContabil = itemDeEstoque.GrupoDeEstoque.IdContaContabil,
                    ValorDebito = movimento.Natureza == "ENTRADA" ? movimento.Valor : (decimal?) null,
                    ValorCredito = movimento.Natureza == "SAIDA" ? movimento.Valor : (decimal?) null,
                    Quantidade = movimento.Quantidade
                };
                lancamentoContabil.AdicionaPartida(partida);
            }
            // The lines are consolidated, then validated with the repository attached, and only
            // then saved and submitted.
            lancamentoContabil.ConsolidaPartidas();
            lancamentoContabil.Repositorio = repositorio;
            lancamentoContabil.Valida();
            repositorio.LancamentosContabeis.Salva(lancamentoContabil);
            repositorio.SubmitChanges();
        }
        
        
        /// <summary>
        /// Builds, saves and returns the mirror image of every movement recorded for the batch
        /// under the origin "ProducaoDeRacao".
        /// </summary>
        List<MovimentoDeEstoque> atualizaEstoqueEstorno(BateladaDeRacaoEntity batelada, int idUsuario)
        {
            var movimentosOriginais = new MovimentoDeEstoqueDAO().Lista("ProducaoDeRacao",batelada.Id);
            var itemProduzido = repositorio.ItensDeEstoque.Consulta(batelada.IdItemDeEstoque);
            if (itemProduzido == null)
            {
                throw new Exception("Item de estoque não encontrado!");
            }
                
            //Depois  disso insiro os movimentos de estoque para cada itemd e estoque consumido e .
            //o seu item de estoque e movimentação contrária
            List<MovimentoDeEstoque> movimentosDeEstoque = new List<MovimentoDeEstoque>();



            foreach (var m in movimentosOriginais) 
            {
                // The existing comment explains the reason: once IdOrigem is cleared, the original
                // movement no longer links to the batch.
                m.IdOrigem = 0;//reinicia a origem para não ficar marcado como o movimento já trabalhado!
                // The nature is flipped: ENTRADA becomes SAIDA, and anything else becomes ENTRADA.
                // Quantity, value, average cost and units are copied, so an entry of 1000 Kg of
                // feed becomes an exit of 1000 Kg. Origin "EstornoProducaoDeRacao" links the
                // reversal to the batch.
                var movimento = new MovimentoDeEstoque()
                    {
                        IdItem = m.IdItem,
                        NomeDoItem = m.NomeDoItem,
                        IdLocal = m.IdLocal,
                        IdUsuario = idUsuario,
                        DataEHora = DateTime.Now,
                        Natureza = m.Natureza == "ENTRADA" ? "SAIDA" : "ENTRADA",
                        NumeroDocumento = "",
                        DataReferencia = batelada.DataDeProducao,
                        Quantidade = m.Quantidade,
                        NumeroDeVolumes = m.NumeroDeVolumes,
                        Valor = m.Valor,
                        CustoMedio = m.CustoMedio,
                        Historico = String.Format("Estorno da produção de {0} Kg de {1} em {2:dd/MM/yyyy}", 
                                                     batelada.QuantidadeAProduzir, 
                                                     itemProduzido.Nome, 
                                                     DateTime.Today),
                        Origem = "EstornoProducaoDeRacao",
                        IdOrigem = batelada.Id,
                        IdUnidadeDeVolume = m.IdUnidadeDeVolume,
                        IdUnidadeDeMedida = m.IdUnidadeDeMedida,
                        Multiplo = m.Multiplo
                    };
                movimentosDeEstoque.Add(movimento);
            }
            // The unlinked originals are saved before the new reversal movements.
            new MovimentoDeEstoqueDAO().Salva(movimentosOriginais);
            new MovimentoDeEstoqueDAO().Salva(movimentosDeEstoque);
            
            // Only the new exits are passed to stock balance validation, after both saves have
            // run.
            var movimentosDeSaida = movimentosDeEstoque.Where(m => m.Natureza == "SAIDA").ToList();
            new SaldoDeEstoqueRepository().Valida(movimentosDeSaida);
            return movimentosDeEstoque;
        }
    }
}
