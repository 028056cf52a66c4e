/*
 * Handles a material withdrawal request that arrives through integration, in three stages meant to
 * run in order on the same request object. ValidaRetirada collects messages about the request.
 * GeraBaixasDeEstoque appends an outgoing movement per request item to that item's stock card,
 * recalculates the cards and returns the resulting events. It also stores each new movement on its
 * request item. ContabilizaBaixasDeEstoque reads that stored movement to build one double-entry
 * accounting entry per item, so it depends on GeraBaixasDeEstoque having run first.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlTypes;
using System.Linq;
using System.Text;
using Domain.ContabilidadeGerencial;
using Domain.Estoques;
using Domain.Evento;
using Domain.interfaces;
using DataTransfer.DTO;
using Domain.Administracao;
using Infra.TypeExtension;
using Domain;

namespace VeldeVik.localServices
{
    public class RetiradaDeMaterialIntegracaoService
    {
        private readonly IRepositorio repositorio;

        /// <summary>
        /// Instance field that is never cleared, so a second ValidaRetirada call on the same
        /// service appends to the messages of the first and returns the same list object.
        /// </summary>
        private readonly List<string> erros = new List<string>();

        public RetiradaDeMaterialIntegracaoService(IRepositorio repositorio)
        {
            this.repositorio = repositorio;
        }

        /// <summary>
        /// Runs every check without stopping at the first problem and returns all messages; an
        /// empty list means the request passed.
        /// </summary>
        public List<string> ValidaRetirada(RetiradaDeMaterialIntegracaoRequestDTO retiradaDTO)
        {
            DateTime? dataReferencia = retiradaDTO.Data.ToDateTime();
            // A null result from the conversion is reported as an invalid date, and the two range
            // checks below are then skipped.
            if (!dataReferencia.HasValue)
            {
                erros.Add("Data inválida!");
            }
            else if (dataReferencia.Value < SqlDateTime.MinValue.Value)
            {
                // SqlDateTime.MinValue is 1 January 1753, the earliest value a SQL Server datetime
                // column can hold.
                erros.Add(string.Format("Data não pode ser anterior a {0:dd/MM/yyyy}!", SqlDateTime.MinValue.Value));
            }
            else if (dataReferencia > DateTime.Today)
            {
                erros.Add("Data não pode ser posterior à data de hoje!");
            }

            // Zero means the ID was not sent, so the repository is queried only for nonzero IDs.
            if (retiradaDTO.IdLocalDeArmazenagem == 0)
            {
                erros.Add("Local de armazenagem não informado!");
            }
            else if (repositorio.LocaisDeArmazenagem.ConsultaLocal(retiradaDTO.IdLocalDeArmazenagem) == null)
            {
                erros.Add("Local de armazenagem não encontrado!");
            }

            if (retiradaDTO.IdCentroDeCusto == 0)
            {
                erros.Add("Centro de custo não informado!");
            }
            else if (repositorio.CentrosDeCustos.Consulta(retiradaDTO.IdCentroDeCusto) == null)
            {
                erros.Add("Centro de custo não encontrado!");
            }

            // One-based position used in the messages, so a problem in the second element reads
            // "Item 2".
            int item = 0;
            if (retiradaDTO.Itens == null || !retiradaDTO.Itens.Any())
            {
                erros.Add("Nenhum item informado para a retirada!");
            }
            else
            {
                foreach (RetiradaDeMaterialIntegracaoRequestDTO.Item itensDTO in retiradaDTO.Itens)
                {
                    item++;
                    if (itensDTO.IdItemDeEstoque == 0)
                    {
                        erros.Add(string.Format("Item {0}: Item de estoque não informado!", item));
                    }
                    else if (repositorio.ItensDeEstoque.Consulta(itensDTO.IdItemDeEstoque) == null)
                    {
                        erros.Add(string.Format("Item {0}: Item de estoque não encontrado!", item));
                    }

                    // The lot is optional, and null skips these checks. Zero counts as invalid
                    // rather than absent, and a lot that exists must belong to the same stock item
                    // as the request line.
                    if (itensDTO.IdLote != null)
                    {
                        if (itensDTO.IdLote == 0)
                        {
                            erros.Add(string.Format("Item {0}: Lote inválido!", item));
                        }
                        else
                        {
                            LoteDeEstoqueBO lote = repositorio.LotesDeEstoque.ConsultaLote(itensDTO.IdLote.Value);
                            if (lote == null)
                            {
                                erros.Add(string.Format("Item {0}: Lote de estoque não encontrado!", item));
                            }
                            else if (lote.IdItemDeEstoque != itensDTO.IdItemDeEstoque)
                            {
                                erros.Add(string.Format("Item {0}: Lote não corresponde ao item de estoque informado!", item));
                            }
                        }
                    }

                    // Zero is rejected along with negatives, so only positive quantities pass.
                    if (itensDTO.Quantidade <= 0)
                    {
                        erros.Add(string.Format("Item {0}: Quantidade inválida!", item));
                    }
                }
            }

            return erros;
        }

        public List<EventoBO> GeraBaixasDeEstoque(IEnumerable<FichaDeEstoqueBO> fichasDeEstoque, RetiradaDeMaterialIntegracaoRequestDTO retiradaDTO)
        {
            UsuarioBO usuarioDaSessao = this.repositorio.Usuarios.ConsultaUsuarioDaSessao();

            // Cards are keyed by stock item, so ToDictionary throws if two cards share one.
            // Several request lines for the same stock item all land on one card.
            var dictFichas = fichasDeEstoque.ToDictionary(f => f.IdItemDeEstoque);

            foreach (var item in retiradaDTO.Itens)
            {
                if (!dictFichas.ContainsKey(item.IdItemDeEstoque))
                {
                    // A missing card aborts before any recalculation, but movements already added
                    // to earlier cards remain in their Itens lists.
                    throw new Exception(string.Format("Ficha de estoque do produto {0} não encontrada!", item.IdItemDeEstoque));
                }

                var fichaDeEstoque = dictFichas[item.IdItemDeEstoque];

                // Measure and volume both use the stock item's own unit, with Multiplo and
                // NumeroDeVolumes at 1, so the quantity is taken as is. DataEHora records when the
                // movement was created, while DataReferencia is the request's date.
                var itemDaFicha = new FichaDeEstoqueBO.Item
                {
                    DataEHora = DateTime.Now,
                    DataReferencia = retiradaDTO.DataConvertida,
                    Historico = "RETIRADA DE MATERIAL VIA INTEGRAÇÃO",
                    IdItemDeEstoque = item.IdItemDeEstoque,
                    IdUnidadeDeMedida = fichaDeEstoque.ItemDeEstoque.IdUnidade,
                    IdUnidadeDeVolume = fichaDeEstoque.ItemDeEstoque.IdUnidade,
                    IdUsuario = usuarioDaSessao.Id,
                    Multiplo = 1,
                    Natureza = "SAIDA",
                    NumeroDeVolumes = 1,
                    NumeroDocumento = retiradaDTO.NumeroDoDocumento,
                    Origem = "Integração",
                    QuantidadeMovimento = item.Quantidade
                };
                itemDaFicha.Repositorio = this.repositorio;

                fichaDeEstoque.Itens.Add(itemDaFicha);
                // Kept on the request line so ContabilizaBaixasDeEstoque can reach the movement
                // and its value later.
                item.ItemDaFichaDeEstoque = itemDaFicha;
            }

            var retorno = new StringBuilder();
            var eventos = new List<EventoBO>();
            // Each card is recalculated once, after all its movements are added. Failures are
            // collected so every card is still tried, then joined one per line into a single
            // exception. In that case the events of the cards that succeeded are not returned.
            foreach (FichaDeEstoqueBO fichaDeEstoque in dictFichas.Values)
            {
                try
                {
                    List<EventoBO> eventosDaFicha = fichaDeEstoque.Recalcula();
                    if (eventosDaFicha.Any())
                    {
                        eventos.AddRange(eventosDaFicha);
                    }
                }
                catch (Exception ex)
                {
                    retorno.AppendLine(ex.Message);
                }
            }

            if (retorno.Length > 0)
            {
                throw new Exception(retorno.ToString());
            }

            return eventos;
        }

        /// <summary>
        /// Builds one entry per request line. Each entry debits the cost/expense account of the
        /// item's stock group and credits the group's stock account, both for the movement's
        /// ValorMovimento, which this service does not set itself.
        /// </summary>
        public List<LancamentoContabilBO> ContabilizaBaixasDeEstoque(RetiradaDeMaterialIntegracaoRequestDTO retirada)
        {
            var lancamentos = new List<LancamentoContabilBO>();
            
            AnoAgricolaBO anoAgricola = repositorio.AnosAgricolas.ConsultaAno(retirada.DataConvertida);
            if (anoAgricola == null)
            {
                throw new Exception("Ano exercício não encontrado!");
            }
            // The repository is attached only when the loaded object has none, so an existing one
            // is kept; the same pattern follows for the other loaded objects.
            anoAgricola.Repositorio = anoAgricola.Repositorio ?? repositorio;

            LocalDeArmazenagemBO localDeArmazenagem = repositorio.LocaisDeArmazenagem.ConsultaLocal(retirada.IdLocalDeArmazenagem);
            if (localDeArmazenagem == null)
            {
                throw new Exception("Local de armazenagem não encontrado!");
            }
            localDeArmazenagem.Repositorio = localDeArmazenagem.Repositorio ?? repositorio;

            CentroDeCustoBO centroDeCusto = repositorio.CentrosDeCustos.Consulta(retirada.IdCentroDeCusto);
            if (centroDeCusto == null)
            {
                throw new Exception("Centro de custo não encontrado!");
            }
            centroDeCusto.Repositorio = centroDeCusto.Repositorio ?? repositorio;

            foreach (RetiradaDeMaterialIntegracaoRequestDTO.Item item in retirada.Itens)
            {
                // This is null if GeraBaixasDeEstoque was not run on this same request object, and
                // reading its Id below would then throw.
                var itemDaFichaDeEstoque = (FichaDeEstoqueBO.Item)item.ItemDaFichaDeEstoque;

                ItemDeEstoqueBO produto = repositorio.ItensDeEstoque.Consulta(item.IdItemDeEstoque);
                if (produto == null)
                {
                    throw new Exception(string.Format("Item de estoque {0} não encontrado!", item.IdItemDeEstoque));
                }
                produto.Repositorio = produto.Repositorio ?? repositorio;

                // Without a cost/expense account in the stock group, the debit side cannot be
                // built, so the whole accounting run stops here.
                if (produto.GrupoDeEstoque.IdCustoDespesa == null)
                {
                    throw new Exception(string.Format("Grupo de estoque do item {0} não possui ID de custo/despesa!", item.IdItemDeEstoque));
                }

                // Historico prints the quantity with up to four decimals and group separators. For
                // example, 1234.5 in pt-BR culture gives "1.234,5", followed by the unit
                // abbreviation and the product name.
                var lancamento = new LancamentoContabilBO
                {
                    IdOrigem = itemDaFichaDeEstoque.Id,
                    Origem = "MovimentoDeEstoque",
                    DataReferencia = retirada.DataConvertida,
                    Historico = string.Format("RETIRADA DE {0:#,##0.####} {1} DE {2} VIA INTEGRAÇÃO", item.Quantidade, produto.Unidade.Abreviatura, produto.Nome),
                    IdAnoAgricola = anoAgricola.Id,
                    IdEmpresa = localDeArmazenagem.IdEmpresa,
                    NumeroDocumento = retirada.NumeroDoDocumento,
                    Repositorio = repositorio,
                    Valor = itemDaFichaDeEstoque.ValorMovimento,
                };

                lancamentos.Add(lancamento);

                // The cost center goes on the debit line only when its account demands one. The
                // business unit always comes from the request's cost center.
                lancamento.AdicionaPartida(new LancamentoContabilBO.Partida
                {
                    IdContaContabil = produto.GrupoDeEstoque.IdCustoDespesa.Value,
                    IdCentroDeCustos = produto.GrupoDeEstoque.ContaCustoDespesa.ExigeCentroDeCustos ? retirada.IdCentroDeCusto : (int?)null,
                    IdUnidadeDeNegocios = centroDeCusto.IdUnidade,
                    ValorDebito = itemDaFichaDeEstoque.ValorMovimento,
                });

                lancamento.AdicionaPartida(new LancamentoContabilBO.Partida
                {
                    IdContaContabil = produto.GrupoDeEstoque.IdContaContabil,
                    ValorCredito = itemDaFichaDeEstoque.ValorMovimento,
                });

                // Validation runs once both lines are present. An exception here ends the loop,
                // and the entries already built for earlier lines are not returned.
                lancamento.Valida();
            }

            return lancamentos;
        }
    }
}
